/*
 * Timer job that reapplies item permissions across a web application. It visits every site
 * collection, reopens it as the system account, and where the item permission feature is active
 * walks every web and list. Lists flagged as needing an update get each item checked against the
 * list's permission setting and reassigned where needed. Exceptions are caught at site, web, list
 * and item level, so one failure skips only that part. A list whose items failed is flagged again
 * for a later run.
 */
using System;
using System.Threading;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.PermissionBoost
{
    public sealed class PermissionBoostJob : SPJobDefinition
    {
        /// <summary>
        /// Parameterless constructor used when SharePoint loads the stored job definition.
        /// </summary>
        public PermissionBoostJob() : base() { }

        public static readonly string JobTitle = PermissionBoostJobRes.JobTitle;

        public PermissionBoostJob(SPWebApplication webApp)
            : base(JobTitle, webApp, null, SPJobLockType.ContentDatabase)
        {
            this.Title = JobTitle;
        }

        public override void Execute(Guid targetInstanceId)
        {
            for (int sitesCounter = 0; sitesCounter < WebApplication.Sites.Count; sitesCounter++)
            {
                try
                {
                    SPUserToken systemToken = null;
                    Guid siteID = Guid.Empty;
                    // This first open only reads the system account token and the site ID, and it
                    // is disposed right away. The work runs on a second SPSite opened with that
                    // token, under the system account.
                    using (SPSite webSite = WebApplication.Sites[sitesCounter])
                     {
                        systemToken = webSite.SystemAccount.UserToken;
                        siteID = webSite.ID;
                    }

                    using (SPSite systemSite = new SPSite(siteID, systemToken))
                    {
                        if (ProjectGlobal.FeatureActivated(systemSite, ProjectGlobal.ItemPermissionFeatureId))
                        {
                            ImplementPermissionInSite(systemSite);
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception thrown by this site should not affect the code execution for other sites
                }
            }
        }

        void ImplementPermissionInSite(SPSite site)
        {
            for (int count = 0; count < site.AllWebs.Count; count++)
            {
                try
                {
                    using (SPWeb web = site.AllWebs[count])
                    {
                        for (int listtCounter = 0; listtCounter < web.Lists.Count; listtCounter++)
                        {
                            try
                            {
                                SPList list = web.Lists[listtCounter];
                                UpdateList(list);
                            }
                            catch (Exception)
                            {
                                // The exception thrown by this list should not affect the code execution for other lists
                            }
                            finally
                            {
                                // Yields the thread briefly at list indexes 0, 100, 200 and so on,
                                // which eases the load during long list walks.
                                if (listtCounter % 100 == 0)
                                {
                                    System.Threading.Thread.Sleep(1);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception thrown by this web should not affect the code execution for other webs
                }
            }
        }

        void UpdateList(SPList list)
        {
            if (ItemPermissionEventHandler.GetNeedToBeUpdated(list))
            {
                // The flag is cleared before processing. A list with no permission setting, or
                // whose items all succeed, is not visited again until it is flagged anew.
                ItemPermissionEventHandler.SetToNeedBeUpdatedList(list, false);
                Thread.Sleep(1);
                PermissionSetting permissionSetting = ProjectGlobal.GetItemPermissionSetting(list);
                if (permissionSetting != null)
                {
                    bool failed = false;
                    SPListItemCollection items = list.Items;
                    // The item count is read once, before the loop starts.
                    for (int itemCounter = items.Count, count = 0; count < itemCounter; count++)
                    {
                        try
                        {
                            SPListItem item = items[count];
                            if (permissionSetting.NeedUpdateItemPermission(item))
                            {
                                permissionSetting.AssignPermissionToItem(item);
                            }
                        }
                        catch (Exception)
                        {
                            // The other items still get theirs; the list is flagged again below,
                            // so a later run tries the failed items once more.
                            failed = true;
                        }

                        // A short pause after every item spreads out the load of large lists.
                        Thread.Sleep(1);
                    }
                    if (failed)
                    {
                        ItemPermissionEventHandler.SetToNeedBeUpdatedList(list, true);
                    }
                }
            }
        }
    }
}
