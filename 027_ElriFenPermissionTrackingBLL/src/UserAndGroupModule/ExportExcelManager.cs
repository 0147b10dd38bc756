/*
 * Serves the data behind Excel exports of users and groups. All users, SharePoint groups with
 * their members, the users of one group and domain groups come from a single
 * UserAndGroupDataGridManager, while the site and group names are read directly. ExcuteOnWeb opens
 * the site in the requested zone and then the web, runs an optional delegate on them, and disposes
 * both afterwards. With no delegate it returns the web's title, and any exception yields null.
 */
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.UserAndGroupModule
{
    internal class ExportExcelManager : IExportExcelManager
    {
        /// <summary>
        /// One data-grid manager is created per export manager and shared by the four data calls
        /// below.
        /// </summary>
        private UserAndGroupDataGridManager userAndGroupDataManager = new UserAndGroupDataGridManager();

        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public DataGridInfo<SharePointUserRow> GetAllUsers(System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone)
        {
            return userAndGroupDataManager.GetAllUsers(siteId, webId, zone);
        }

        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public DataGridInfo<SharePointGroupExcelRow> GetSharePointGroups(System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone, bool showAllGroups)
        {
            return userAndGroupDataManager.GetSharepointGroupsWithMemebers(siteId, webId, zone, showAllGroups);
        }

        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public DataGridInfo<SharePointUserRow> GetSharePointUsers(System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone, int groupId)
        {
            return userAndGroupDataManager.GetSharePointUsers(siteId, webId, zone, groupId, string.Empty);
        }

        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public DataGridInfo<DomainGroupExcelRow> GetDomainGroups(System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone)
        {
            return userAndGroupDataManager.GetDomainGroupsWithMember(siteId, webId, zone);
        }

        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        public string GetSiteName(System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone)
        {
            // With no delegate, ExcuteOnWeb returns the web's title, so the name is that of the
            // web given by webId, not of the site collection.
            return ExcuteOnWeb(null, siteId, webId, zone);
        }

        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetGroupName(System.Guid siteId, System.Guid webId, int groupId, Microsoft.SharePoint.Administration.SPUrlZone zone)
        {
            // An unknown group ID makes GetByID throw; the inner catch turns that into null, as
            // the outer catch in ExcuteOnWeb does for failures opening the site or web.
            return ExcuteOnWeb((site, web) =>
            {
                try
                {
                    return web.SiteGroups.GetByID(groupId).Name;
                }
                catch
                {
                    return null;
                }
            }, siteId, webId, zone);
        }

        private delegate string RunOnWeb(Microsoft.SharePoint.SPSite site, Microsoft.SharePoint.SPWeb web);

        /// <summary>
        /// The delegate runs while site and web are still open, so whatever it returns must not
        /// depend on them after they are disposed.
        /// </summary>
        private string ExcuteOnWeb(RunOnWeb runOnWeb, System.Guid siteId, System.Guid webId, Microsoft.SharePoint.Administration.SPUrlZone zone)
        {
            try
            {
                using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(siteId, zone))
                {
                    using (Microsoft.SharePoint.SPWeb web = site.OpenWeb(webId))
                    {
                        if(runOnWeb == null)
                        {
                            return web.Title;
                        }
                        return runOnWeb(site, web);
                    }
                }
            }
            catch
            {
                // Every exception, including one from an unknown site or web ID, reaches the
                // caller as null rather than as an error.
                return null;
            }
        }
    }
}
