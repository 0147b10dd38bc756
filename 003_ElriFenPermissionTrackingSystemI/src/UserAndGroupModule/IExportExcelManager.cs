/*
 * Declares Excel-export data for a web: domain groups, SharePoint groups, the users of one group
 * or all users, each as a DataGridInfo of typed rows, plus site-name and group-name lookups. Every
 * call addresses the web by site and web Guids and an SPUrlZone.
 */
using System;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
    public interface IExportExcelManager
    {
        DataGridInfo<DomainGroupExcelRow> GetDomainGroups(Guid siteId, Guid webId, SPUrlZone zone);
        DataGridInfo<SharePointGroupExcelRow> GetSharePointGroups(Guid siteId, Guid webId, SPUrlZone zone, bool showAllGroups);
        DataGridInfo<SharePointUserRow> GetSharePointUsers(Guid siteId, Guid webId, SPUrlZone zone, int groupId);
        DataGridInfo<SharePointUserRow> GetAllUsers(Guid siteId, Guid webId, SPUrlZone zone);
        string GetSiteName(Guid siteId, Guid webId, SPUrlZone zone);
        string GetGroupName(Guid siteId, Guid webId, int groupId, SPUrlZone zone);
    }
}
