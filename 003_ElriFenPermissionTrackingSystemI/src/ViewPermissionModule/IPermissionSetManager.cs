/*
 * Declares reading permission sets for described items and, for one login name that may be a
 * SharePoint group, reading its level ids, or editing or deleting its assignments with an sid and
 * an int result.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;

namespace ElriFen.PermissionTracking.SystemInterface.ViewPermissionModule
{
    public interface IPermissionSetManager
    {
        ViewPermisionDTO GetPermissionSets(string items);
        int[] GetUserPermissionLevelIds(string itemJson, string loginName, bool isSPGroup);
        int EditPermissionSets(string itemJson, string loginName, List<ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule.PermissionLevelInfo> permissionLevel, string sid, bool isSPGroup);
        int DeletePermissionSets(string itemJson, string loginName, string sid, bool isSPGroup);
    }
}
