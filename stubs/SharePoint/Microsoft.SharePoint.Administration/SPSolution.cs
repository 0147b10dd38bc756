// Stand-in for Microsoft.SharePoint.Administration.SPSolution, which no registry serves: a solution package added
// to the farm (<Solution ID Name Deployed Version DeployedWebApplications> under the farm's <Solutions>).
// Deploying and retracting record the state; no files are copied.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPSolution : SPPersistedObject
    {
        internal SPSolution(XElement xml) : base(null, xml) { }

        internal override XElement Container { get { return SecurityXml.Child(SPFarm.Local.Xml, "Solutions"); } }

        internal override string ElementName { get { return "Solution"; } }

        public Guid SolutionId { get { return Id; } }

        public bool Deployed { get { return SecurityXml.GetBool(Xml, "Deployed"); } }

        /// <summary>The solution's version (the Version attribute, else the Version property).</summary>
        public string Version
        {
            get { return SecurityXml.Get(Xml, "Version") ?? Convert.ToString(Properties["Version"]); }
            set { SecurityXml.Set(Xml, "Version", value); }
        }

        public Collection<SPWebApplication> DeployedWebApplications
        {
            get
            {
                var ids = SecurityXml.Get(Xml, "DeployedWebApplications", string.Empty).Split(';').Where(s => s.Length > 0).Select(Guid.Parse);
                var apps = new Collection<SPWebApplication>();
                foreach (Guid id in ids)
                {
                    SPWebApplication app = SPFarm.Local.WebApplications[id];
                    if (app != null) apps.Add(app);
                }
                return apps;
            }
        }

        public SPSolutionDeploymentState DeploymentState
        {
            get
            {
                if (!Deployed) return SPSolutionDeploymentState.NotDeployed;
                bool global = SecurityXml.GetBool(Xml, "GlobalDeployed", true);
                bool apps = SecurityXml.Get(Xml, "DeployedWebApplications", string.Empty).Length > 0;
                return global && apps ? SPSolutionDeploymentState.GlobalAndWebApplicationDeployed
                    : apps ? SPSolutionDeploymentState.WebApplicationDeployed : SPSolutionDeploymentState.GlobalDeployed;
            }
        }

        public void Deploy(DateTime dateToDeploy, bool globalInstallWPPackDlls, bool force)
        {
            SecurityXml.Set(Xml, "Deployed", true);
            SecurityXml.Set(Xml, "GlobalDeployed", true);
            SecurityXml.Save();
        }

        public void Deploy(DateTime dateToDeploy, bool globalInstallWPPackDlls, Collection<SPWebApplication> webApplications, bool force)
        {
            var ids = new HashSet<string>(SecurityXml.Get(Xml, "DeployedWebApplications", string.Empty).Split(';').Where(s => s.Length > 0));
            foreach (SPWebApplication app in webApplications) ids.Add(app.Id.ToString());
            SecurityXml.Set(Xml, "DeployedWebApplications", string.Join(";", ids));
            SecurityXml.Set(Xml, "Deployed", true);
            SecurityXml.Save();
        }

        public void Retract(DateTime dateToRetract)
        {
            SecurityXml.Set(Xml, "Deployed", false);
            Xml.SetAttributeValue("GlobalDeployed", null);
            Xml.SetAttributeValue("DeployedWebApplications", null);
            SecurityXml.Save();
        }
    }
}
