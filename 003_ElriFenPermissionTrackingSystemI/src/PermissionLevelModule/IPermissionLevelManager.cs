/*
 * Declares permission-level queries: IPermissionLevel checks presence on a web or list, and
 * IPermissionLevelManager lists levels for a web, a group, a root web or a tracked user, and tests
 * or names one level by integer id. Four of the manager's seven calls also take an SPUrlZone.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule
{
    public interface IPermissionLevel
    {
        bool IsPermissionLevelOnWeb(Microsoft.SharePoint.SPWeb web);
        bool IsPermissionLevelOnList(Microsoft.SharePoint.SPWeb web, Guid listId); 
    }
  public interface IPermissionLevelManager
    {
        List<PermissionLevelInfo> GetAllPermissionLevels(Guid siteId, Guid webId, SPUrlZone urlZone);
        List<PermissionLevelInfo> GetGroupPermissionLevels(Guid siteId,Guid webId,string groupName);
        List<PermissionLevelInfo> GetRootWebAllPermissionLevels(Guid siteId);
        /// <summary>
        /// Overload of the line above that adds an includeHidden flag.
        /// </summary>
        List<PermissionLevelInfo> GetRootWebAllPermissionLevels(Guid siteId,bool includeHidden);
        List<PermissionLevelInfo> GetPermissionLevelsByUser(TreeNode treeNode, string trackUserLoginName, bool isTrackUserGroup, SPUrlZone urlZone);
        bool IsPermissionLevelExists(Guid siteId, Guid webId, int permissionLevelId, SPUrlZone urlZone);
        string GetPermissionLevelName(Guid siteId, Guid webId, int permissionLevelId, SPUrlZone urlZone);
    }
}
