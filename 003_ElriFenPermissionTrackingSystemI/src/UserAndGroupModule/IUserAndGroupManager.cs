/*
 * Declares grid data for a web: SharePoint groups, users of one group or of the whole web, domain
 * groups, and users of one domain group, each as a DataGridInfo of rows, addressed by site and web
 * Guids and an SPUrlZone.
 */
using System;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
    public interface IUserAndGroupManager
    {
        DataGridInfo<SharePointGroupRow> GetSharePointGroups(Guid siteId, Guid webId, SPUrlZone zone, bool showAllGroups);
        DataGridInfo<SharePointUserRow> GetSharePointUsers(Guid siteId, Guid webId, SPUrlZone zone, int groupId, string filter);
        DataGridInfo<SharePointUserRow> GetAllUsers(Guid siteId, Guid webId, SPUrlZone zone, string filter);
        DataGridInfo<DomainUserRow> GetDomainGroups(Guid siteId, Guid webId, SPUrlZone zone, string filter);
        /// <summary>
        /// Domain users are selected by a string groupKey rather than by a filter.
        /// </summary>
        DataGridInfo<DomainUserRow> GetDomainUsers(Guid siteId, Guid webId, SPUrlZone zone, string groupKey);
    }
}
