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

        /// <summary>Runs over the content database of that id (each database of the web application for Guid.Empty).</summary>
        public override void Execute(Guid targetInstanceId)
        {
            foreach (SPContentDatabase database in SPContentDatabase.Of(WebApplication))
                if (targetInstanceId == Guid.Empty || database.Id == targetInstanceId)
                    Execute(database, new SPJobState());
        }

        /// <summary>Calls ProcessSite for each site collection of the content database.</summary>
        public virtual void Execute(SPContentDatabase contentDatabase, SPJobState jobState)
        {
            foreach (SPSite site in contentDatabase.Sites)
            {
                using (site)
                {
                    ProcessSite(site, jobState);
                }
            }
        }

        public abstract void ProcessSite(SPSite site, SPJobState jobState);
    }
}
