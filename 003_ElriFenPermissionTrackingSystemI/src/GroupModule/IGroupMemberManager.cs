/*
 * Declares membership operations addressed by site and web Guids: building a web tree, listing a
 * web's groups, adding, removing, copying and moving users, and removing domain groups. Changing
 * calls take an sid string and return a string; the two Validate calls take the same arguments as
 * the matching removals, minus sid.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
namespace ElriFen.PermissionTracking.SystemInterface.GroupModule
{
   public interface IGroupMemberManager
    {
        TreeNode GetWebInfos(Guid siteId);
        IList<GroupProfile> GetWebGroups(Guid siteId, Guid webId);
        string AddUsersToSharePointGroup(Guid siteId, Guid webId, string groupName, List<string> members, string sid);
        string DeleteUsersFromSharePointGroup(Guid siteId, Guid webId, string groupName, List<string> members, string sid);
        string DeleteUsersFromSiteCollection(Guid siteId, Guid webId, List<string> members, string sid);
        /// <summary>
        /// Copy and move share one signature: target site and web, target groups, members, then the
        /// source web and group.
        /// </summary>
        string CopyUsers(Guid targetSiteId, Guid targetWebId, IList<GroupProfile> groups, IList<string> members, Guid sourceWebId, GroupProfile sourceGroup, string sid);
        string MoveUsers(Guid targetSiteId, Guid targetWebId, IList<GroupProfile> groups, IList<string> members, Guid sourceWebId, GroupProfile sourceGroup,  string sid);
        string ValidateWhenDeleteUsersFromSiteCollection(Guid siteId,Guid webId,List<string> members);
        string ValidateWhenRemoveUsersFormSharePointGroup(Guid siteId,Guid webId,string groupName,List<string> members);
        string DeleteDomainGroupsFromSiteCollection(Guid siteId, Guid webId, List<string> members, string sid) ;
    }
}
