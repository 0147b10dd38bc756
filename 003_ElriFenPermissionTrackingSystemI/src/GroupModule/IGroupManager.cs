/*
 * Declares SharePoint group operations, mostly addressed by site and web Guids: listing groups and
 * members, two group-validation calls, and creating, editing or deleting groups for a given login
 * name. Most calls report their outcome as a string.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;

namespace ElriFen.PermissionTracking.SystemInterface.GroupModule
{
    public interface IGroupManager
    {
        List<GroupProfile> GetSiteCollectionGroups(string items);
        ResultDetailWrapper GetGroupsAndMembers(Guid siteId, Guid webId);
        string IsFormAuthBySiteID(Guid siteID);
        string ValidateSharePointGroupWhenAddUsers(Guid siteID, Guid webID, string goupName);
        string ValidateSharePointGroupInfo(Guid siteID, Guid webID, string goupId, string groupName);
        /// <summary>
        /// Owner and each permission level travel as string dictionaries, so the keys read from
        /// them are not fixed by this signature.
        /// </summary>
        string CreateSharePointGroup(Guid siteID, Guid webID, string groupName, string groupDesc, Dictionary<string, string> owner, List<string> members, List<Dictionary<string, string>> permissionLevels, string currentLoginName);
        string EditSharePointGroup(Guid siteID, Guid webID, string oldGroupName, string groupName, string groupDesc, Dictionary<string, string> owner, List<Dictionary<string, string>> permissionLevels, string currentLoginName);
        /// <summary>
        /// Deletes several groups in one call, each described by its own string dictionary.
        /// </summary>
        string DeleteSharePointGroup(Guid siteID, Guid webID, List<Dictionary<string, string>> groups, string currentLoginName);
    }
}
