// Stand-in for Microsoft.SharePoint.Administration.SPWebService, which no registry serves: the content web service
// (name "") and the administration web service (name "WSS_Administration") of the farm.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebService : SPService
    {
        internal const string ContentServiceName = "";
        internal const string AdministrationServiceName = "WSS_Administration";

        protected SPWebService() { }

        public static SPWebService ContentService { get { return SPFarm.Local.Services.GetValue<SPWebService>(ContentServiceName); } }

        public static SPWebService AdministrationService { get { return SPFarm.Local.Services.GetValue<SPWebService>(AdministrationServiceName); } }

        bool IsAdministration { get { return Name == AdministrationServiceName; } }

        /// <summary>The service's web applications: Central Administration for the administration service, the others for the content service.</summary>
        public SPWebApplicationCollection WebApplications { get { return new SPWebApplicationCollection(SPFarm.Local, IsAdministration); } }

        /// <summary>A child of the service: for the administration service, the Central Administration web application.</summary>
        public T GetChild<T>() where T : class
        {
            if (typeof(T).IsAssignableFrom(typeof(SPAdministrationWebApplication)))
            {
                if (!IsAdministration) return null;
                return SPAdministrationWebApplication.Local as T;
            }
            return JobDefinitions.OfType<T>().FirstOrDefault();
        }

        /// <summary>Marks the web.config modifications of the web applications as applied (the stand-in keeps them as records).</summary>
        public void ApplyWebConfigModifications()
        {
            foreach (SPWebApplication app in WebApplications)
                foreach (XElement m in SecurityXml.Children(app.Xml, "WebConfigModifications", "WebConfigModification"))
                    SecurityXml.Set(m, "Applied", true);
            SecurityXml.Save();
        }

        /// <summary>Copies the setup path's CONFIG\Resources\*.resx to the App_GlobalResources of each web application's IIS folder.</summary>
        public void ApplyApplicationContentToLocalServer()
        {
            string source = SPUtility.GetGenericSetupPath("CONFIG\\Resources");
            if (!Directory.Exists(source)) return;
            foreach (SPWebApplication app in WebApplications)
            {
                foreach (SPIisSettings settings in app.IisSettings.Values)
                {
                    if (settings.Path == null || !settings.Path.Exists) continue;
                    string target = Path.Combine(settings.Path.FullName, "App_GlobalResources");
                    Directory.CreateDirectory(target);
                    foreach (string file in Directory.GetFiles(source, "*.resx"))
                        File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
            }
        }
    }
}
