// Stand-in for Microsoft.SharePoint.Administration.SPSolution, which no registry serves: a solution package added
// to the farm (<Solution Id Name Deployed Version DeployedWebApplications> under the farm's <Solutions>).
// The installers read whether it is deployed and its version.
using System;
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
    }
}
