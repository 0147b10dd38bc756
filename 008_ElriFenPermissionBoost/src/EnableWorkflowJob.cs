/*
 * Defines a web application timer job that enables this project's workflow associations in site
 * collections flagged for it. Execute visits each site collection and reopens it under the system
 * account. It acts only when the root web's property bag holds a non-null EnableWorkflowKey entry.
 * In that case it enables every disabled association whose base template Id is in the project
 * list, across all webs and lists, then removes the flag so later runs skip the site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.Common;
using System.Threading;

namespace ElriFen.PermissionBoost
{
    public class EnableWorkflowJob : SPJobDefinition
    {
        #region Constructor & New

        public static readonly string JobTitle = EnableWorkflowJobRes.JobTitle;

        public EnableWorkflowJob()
            : base()
        {
        }

        /// <summary>
        /// With the ContentDatabase lock type, SharePoint runs the job once per content database
        /// rather than on every server.
        /// </summary>
        public EnableWorkflowJob(SPWebApplication webApp)
            : base(EnableWorkflowJob.JobTitle, webApp, null, SPJobLockType.ContentDatabase)
        {
            this.Title = JobTitle;
        }

        #endregion

        public override void Execute(Guid targetInstanceId)
        {
            for (int i = 0; i < this.WebApplication.Sites.Count; i++)
            {
                try
                {
                    // Each site is opened once only to read the system account token and its Id,
                    // then disposed and reopened with that token, so all later work runs with
                    // system account rights.
                    SPUserToken systemToken = null;
                    Guid currentID = Guid.Empty;
                    using (SPSite systemAccessSite = this.WebApplication.Sites[i])
                    {
                        systemToken = systemAccessSite.SystemAccount.UserToken;
                        currentID = systemAccessSite.ID;
                    }

                    using (SPSite site = new SPSite(currentID, systemToken))
                    {
                        if (site.RootWeb.Properties.ContainsKey(FeatureReceiver.EnableWorkflowKey)
                            && site.RootWeb.Properties[FeatureReceiver.EnableWorkflowKey] != null)
                        {
                            List<Guid> workflowIdsList = new List<Guid>();
                            CreateCurrentProjectWorkflowsIds(workflowIdsList);

                            EnableAllWorkflowsInSite(site, workflowIdsList);

                            // The flag is cleared only after enabling finishes; an exception
                            // before this point leaves it set, so a later run tries the site
                            // again.
                            site.RootWeb.Properties[FeatureReceiver.EnableWorkflowKey] = null;
                            site.RootWeb.Properties.Remove(FeatureReceiver.EnableWorkflowKey);
                            site.RootWeb.Properties.Update();
                        }

                        Thread.Sleep(1);
                    }
                }
                catch (Exception) {/*Do Nothing*/}
            }
        }

        /// <summary>
        /// Fills the set of template Ids to match; here it holds just the permission workflow Id.
        /// </summary>
        private static void CreateCurrentProjectWorkflowsIds(List<Guid> workflowIds)
        {
            workflowIds.Add(ProjectGlobal.PermissionWorkflowId);
        }

        private static void EnableAllWorkflowsInSite(SPSite site, List<Guid> workflowTemplateIds)
        {
            SPWebCollection webCollection = site.AllWebs;

            int webCollectionCount = webCollection.Count;

            for (int i = 0; i < webCollectionCount; i++)
            {
                using (SPWeb web = webCollection[i])
                {
                    EnableAllWorkflowsInWeb(web, workflowTemplateIds);
                }

                // Sleeps briefly at i = 0, 10, 20 and so on, yielding the thread during long
                // scans; the list loop below does the same.
                if (i % 10 == 0)
                {
                    Thread.Sleep(1);
                }
            }
        }

        private static void EnableAllWorkflowsInWeb(SPWeb web, List<Guid> workflowTemplateIds)
        {
            for (int i = 0; i < web.Lists.Count; i++)
            {
                SPList list = web.Lists[i];
                for (int j = 0; j < list.WorkflowAssociations.Count; j++)
                {
                    SPWorkflowAssociation currentAssociation = list.WorkflowAssociations[j];
                    // Only disabled associations of listed templates are changed; a failing update
                    // is ignored and the loop moves on.
                    if (workflowTemplateIds.Contains(currentAssociation.BaseId) && !currentAssociation.Enabled)
                    {
                        currentAssociation.Enabled = true;
                        try
                        {
                            list.UpdateWorkflowAssociation(currentAssociation);
                        }
                        catch { }
                    }
                }

                if (i % 10 == 0)
                {
                    Thread.Sleep(1);
                }
            }
        }
    }
}
