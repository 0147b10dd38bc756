// Stand-in for Microsoft.SharePoint.Administration.SPAllSitesJobDefinition, which no registry serves: a timer job
// that processes every site collection of its web application's content database.
using System;
using Microsoft.SharePoint;

namespace Microsoft.SharePoint.Administration
{
    public abstract partial class SPAllSitesJobDefinition : SPJobDefinition
    {
        protected SPAllSitesJobDefinition() { }

        protected SPAllSitesJobDefinition(string name, SPWebApplication webApplication)
            : base(name, webApplication, null, SPJobLockType.ContentDatabase) { }

        public override void Execute(Guid targetInstanceId)
        {
            Execute(new SPContentDatabase(WebApplication), new SPJobState());
        }

        /// <summary>Calls ProcessSite for each site collection of the content database.</summary>
        public virtual void Execute(SPContentDatabase contentDatabase, SPJobState jobState)
        {
            foreach (SPSite site in contentDatabase.Sites)
            {
                using (site)
                {
                    ProcessSite(site, jobState);
                    jobState.ProcessedSiteCount++;
                }
            }
        }

        public abstract void ProcessSite(SPSite site, SPJobState jobState);
    }
}
