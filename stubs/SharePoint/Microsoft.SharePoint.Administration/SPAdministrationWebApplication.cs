// Stand-in for Microsoft.SharePoint.Administration.SPAdministrationWebApplication, which no registry serves: the
// Central Administration web application, the farm's <WebApplication Administration="TRUE">.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPAdministrationWebApplication : SPWebApplication
    {
        internal SPAdministrationWebApplication(SPFarm farm, XElement xml) : base(farm, xml) { }

        /// <summary>The farm's Central Administration web application, or null when the farm file has none.</summary>
        internal static SPAdministrationWebApplication Local
        {
            get
            {
                SPFarm farm = SPFarm.Local;
                XElement xml = farm.Xml.Elements("WebApplication").FirstOrDefault(w => SecurityXml.GetBool(w, "Administration"));
                return xml == null ? null : new SPAdministrationWebApplication(farm, xml);
            }
        }
    }
}
