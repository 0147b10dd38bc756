/*
 * Reads SharePoint permission levels (role definitions) for a site, web, list or group and maps
 * each to a PermissionLevelInfo with id and name. One overload also carries the hidden flag. Every
 * public method opens its own SPSite and SPWeb inside using blocks and copies what it needs into
 * plain lists before they are disposed, so no SharePoint object outlives a call. The per-user
 * lookup merges role definitions from several role assignments, relying on AddPermissionLevelInfos
 * to drop duplicate ids, and adds the root web's Full Control for site collection admins. Several
 * lookups swallow exceptions and fall back to an empty list, false or an empty string.
 */
namespace ElriFen.PermissionTracking.BLL.PermissionLevelModule
{
    using ElriFen.Core.Aop.WrapAttribute;
    
    using SharePoint.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using System.Linq;
    using System.Collections.Generic;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;

    public class PermissionLevelManager : IPermissionLevelManager
    {
        /// <summary>
        /// Convenience overload that passes false, so hidden role definitions are left out.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public List<PermissionLevelInfo> GetRootWebAllPermissionLevels(System.Guid siteId)
        {
            return GetRootWebAllPermissionLevels(siteId, false);
        }


        /// <summary>
        /// Reads the definitions of the web returned by the parameterless OpenWeb on a site opened
        /// by id. includeHidden false drops hidden definitions and uses the two-argument
        /// constructor. includeHidden true returns all of them with the three-argument constructor
        /// carrying the Hidden flag.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [ElevatePrivilege]
        [NotThrowException]
        public List<PermissionLevelInfo> GetRootWebAllPermissionLevels(System.Guid siteId, bool includeHidden)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    if (!includeHidden)
                    {
                        // ToList runs the query while the web is still open. A deferred query
                        // returned from here would enumerate RoleDefinitions after the using
                        // blocks had disposed the web.
                        return (from SPRoleDefinition roleDefinition in web.RoleDefinitions
                                where !roleDefinition.Hidden
                                select new PermissionLevelInfo(roleDefinition.Id, roleDefinition.Name)).ToList();
                    }
                    else
                    {
                        return (from SPRoleDefinition roleDefinition in web.RoleDefinitions
                                select new PermissionLevelInfo(roleDefinition.Id, roleDefinition.Name, roleDefinition.Hidden)).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the root-web method, this opens the given web in the given URL zone and applies
        /// no Hidden filter, so hidden definitions are included.
        /// </summary>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public List<PermissionLevelInfo> GetAllPermissionLevels(System.Guid siteId, System.Guid webId, SPUrlZone urlZone)
        {
            List<PermissionLevelInfo> permissionLevelInfoList = new List<PermissionLevelInfo>();
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    PermissionLevelInfo permissionLevelInfo;

                    foreach (SPRoleDefinition roleDefinition in web.RoleDefinitions)
                    {
                        permissionLevelInfo = new PermissionLevelInfo(roleDefinition.Id, roleDefinition.Name);
                        permissionLevelInfoList.Add(permissionLevelInfo);
                    }
                }
            }

            return permissionLevelInfoList;
        }

        /// <summary>
        /// Returns only the definitions bound to the group's role assignment directly on this web.
        /// The list stays empty when the SiteGroups lookup gives null or no assignment member has
        /// that name.
        /// </summary>
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [LogException]
        public List<PermissionLevelInfo> GetGroupPermissionLevels(System.Guid siteId, System.Guid webId, string groupName)
        {
            List<PermissionLevelInfo> permissionLevelInfoList = new List<PermissionLevelInfo>();
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    SPGroup group = web.SiteGroups[groupName];
                    SPRoleAssignment groupRoleAssignment = null;

                    if (group != null)
                    {
                        // Scans assignments by index and stops at the first whose member name
                        // equals groupName. The == comparison is ordinal and case-sensitive, so
                        // "Members" does not match a member named "members".
                        for (int i = 0; i < web.RoleAssignments.Count; i++)
                        {
                            if (web.RoleAssignments[i].Member.Name == groupName)
                            {
                                groupRoleAssignment = web.RoleAssignments[i];
                                break;
                            }
                        }
                    }

                    if (groupRoleAssignment != null)
                    {
                        PermissionLevelInfo permissionLevelInfo;

                        foreach (SPRoleDefinition permissionLevel in groupRoleAssignment.RoleDefinitionBindings)
                        {
                            permissionLevelInfo = new PermissionLevelInfo(permissionLevel.Id, permissionLevel.Name);
                            permissionLevelInfoList.Add(permissionLevelInfo);
                        }
                    }
                }
            }

            return permissionLevelInfoList;
        }

        /// <summary>
        /// The tree node supplies all location data as strings. siteId is parsed to a Guid, urlZone
        /// and type are parsed as enum names, and these parses sit outside any try. A Web node is
        /// checked on the web itself, and any other type is looked up in web.Lists by treeNode.id.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public List<PermissionLevelInfo> GetPermissionLevelsByUser(TreeNode treeNode, string trackUserLoginName, bool isTrackUserGroup, SPUrlZone urlZone)
        {
            List<PermissionLevelInfo> permissionLevelInfoList = new List<PermissionLevelInfo>();
            using (SPSite site = new SPSite(new System.Guid(treeNode.siteId), (SPUrlZone)System.Enum.Parse(typeof(SPUrlZone), treeNode.urlZone)))
            {
                using (SPWeb web = site.OpenWeb(treeNode.webId))
                {
                    SPSecurableObject currentNode = null;
                    if ((TreeNodeType)System.Enum.Parse(typeof(TreeNodeType), treeNode.type) == TreeNodeType.Web)
                    {
                        currentNode = web;
                    }
                    else
                    {
                        currentNode = web.Lists[treeNode.id];

                    }

                    // For a group, only that group's direct assignment on the node counts. Any
                    // exception from the group lookup or GetAssignmentByPrincipal is swallowed,
                    // which leaves the list empty.
                    if (isTrackUserGroup)
                    {
                        try
                        {
                            SPRoleAssignment roleAssignment = currentNode.RoleAssignments.GetAssignmentByPrincipal(web.SiteGroups[trackUserLoginName]);
                            this.AddPermissionLevelInfos(permissionLevelInfoList, roleAssignment);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        System.Collections.ObjectModel.Collection<SPRoleAssignment> roleAssignments = currentNode.GetUserEffectivePermissionInfo(trackUserLoginName).RoleAssignments;
                        // The admin check runs before the assignments are merged, so Full Control
                        // is placed first. AddPermissionLevelInfos then skips a later Full Control
                        // with the same Id. For example, an admin who is also bound to Full
                        // Control and Design gives the list Full Control, Design.
                        if (this.IsTrackUserSiteAdmin(web, trackUserLoginName))
                        {
                            //becasue of "null reference" bug of "GetUserEffectivePermissionInfo", if the track user is site collection admin, to add administration permissions.
                            SPRoleDefinition rootFullControlRoleDef = site.RootWeb.RoleDefinitions["Full Control"];
                            // The root web's definition is found by the literal name "Full
                            // Control" and not by id.
                            PermissionLevelInfo permissionLevel = new PermissionLevelInfo(rootFullControlRoleDef.Id, rootFullControlRoleDef.Name);
                            permissionLevelInfoList.Add(permissionLevel);

                        }

                        // Without this null check, a null RoleAssignments from the
                        // effective-permission lookup would throw in the foreach.
                        if (roleAssignments != null)
                        {
                            foreach (SPRoleAssignment roleAssignment in roleAssignments)
                            {
                                this.AddPermissionLevelInfos(permissionLevelInfoList, roleAssignment);
                            }
                        }
                    }
                }
            }

            return permissionLevelInfoList;
        }

        /// <summary>
        /// Opening the web and looking up the id are inside the try, so a missing web or an unknown
        /// id both give false. The SPSite constructor runs before the try, so a failure there is
        /// not caught by this method.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public bool IsPermissionLevelExists(System.Guid siteId, System.Guid webId, int permissionLevelId, SPUrlZone urlZone)
        {
            bool exists = false;

            using (SPSite site = new SPSite(siteId, urlZone))
            {
                try
                {
                    using (SPWeb web = site.OpenWeb(webId))
                    {
                        SPRoleDefinition permissionLevel = web.RoleDefinitions.GetById(permissionLevelId);

                        if (permissionLevel != null)
                        {
                            exists = true;
                        }
                    }
                }
                catch
                {
                }
            }

            return exists;
        }

        /// <summary>
        /// Uses the same pattern as IsPermissionLevelExists. Any failure opening the web or
        /// resolving the id leaves the result as string.Empty, which callers cannot tell apart from
        /// other empty-name cases.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public string GetPermissionLevelName(System.Guid siteId, System.Guid webId, int permissionLevelId, SPUrlZone urlZone)
        {
            string permissionLevelName = string.Empty;
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                try
                {
                    using (SPWeb web = site.OpenWeb(webId))
                    {
                        SPRoleDefinition permissionLevel = web.RoleDefinitions.GetById(permissionLevelId);

                        if (permissionLevel != null)
                        {
                            permissionLevelName = permissionLevel.Name;
                        }
                    }
                }
                catch
                {
                }
            }

            return permissionLevelName;
        }

        /// <summary>
        /// A login not found among the site users makes the indexer access fail. The empty catch
        /// turns that into false instead of an error.
        /// </summary>
        private bool IsTrackUserSiteAdmin(SPWeb web, string trackUserLoginName)
        {
            bool isSiteAdmin = false;

            try
            {
                isSiteAdmin = web.SiteUsers[trackUserLoginName].IsSiteAdmin;
            }
            catch
            {
            }

            return isSiteAdmin;
        }

        /// <summary>
        /// Appends each bound definition whose Id is not yet in the list, keeping list order and
        /// the first-seen name. Find scans the whole list for each binding, so merging n
        /// assignments costs time proportional to the list length times the bindings.
        /// </summary>
        private void AddPermissionLevelInfos(List<PermissionLevelInfo> permissionLevelInfolist, SPRoleAssignment roleAssignment)
        {
            PermissionLevelInfo permissionLevelInfo;
            foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
            {
                if (permissionLevelInfolist.Find((info) => { return info.Id == roleDefinition.Id; }) == null)
                {
                    permissionLevelInfo = new PermissionLevelInfo(roleDefinition.Id, roleDefinition.Name);
                    permissionLevelInfolist.Add(permissionLevelInfo);
                }
            }
        }
    }
}
