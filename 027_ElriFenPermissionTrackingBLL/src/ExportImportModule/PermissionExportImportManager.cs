/*
 * Reads the role assignments of a SharePoint web, list, folder or document set and turns them into
 * a ScopePermissionPersistance snapshot. Each export method opens the site and web by id inside
 * using blocks, takes the securable object's RoleAssignments, and passes them to
 * GetScopePermissionPersistance only when there is at least one, otherwise returning null. The
 * helper builds one ACL entry per assignment, listing its bound role definitions as permission
 * levels. It resolves the member either as a site group through IsSiteGroup or as a user through
 * EnsureUser. The import methods return false without reading their arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.Core.Aop.WrapAttribute;
using System.Collections.ObjectModel;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
namespace ElriFen.PermissionTracking.BLL.ExportImportModule
{
    public class PermissionExportImportManager : IPermissionExportImportManager
    {
        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public ScopePermissionPersistance ExportWebPermission(Guid siteId, Guid webId)
        {
            // Stays null when the scope has no role assignments, so callers get null rather than
            // an empty snapshot.
            ScopePermissionPersistance scopePermissionPersist = null;
            using (SPSite site = new SPSite(siteId))
            {
                // The helper is handed this open web and calls SiteGroups and EnsureUser on it, so
                // the conversion has to finish inside this using block, before the web is
                // disposed.
                using (SPWeb web = site.OpenWeb(webId))
                {
                    SPRoleAssignmentCollection roleAssigns = web.RoleAssignments;
                    if (roleAssigns.Count > 0)
                        scopePermissionPersist = GetScopePermissionPersistance(roleAssigns, siteId, web, ScopeType.Web);
                }
            }
            return scopePermissionPersist;
        }
       
        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public ScopePermissionPersistance ExportListPermission(Guid siteId, Guid webId, Guid listId)
        {
            ScopePermissionPersistance scopePermissionPersist = null;
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    // The list is looked up by its Guid in the web's Lists collection, and its own
                    // RoleAssignments are read.
                    SPList list = web.Lists[listId];
                    SPRoleAssignmentCollection roleAssigns = list.RoleAssignments;
                    if (roleAssigns.Count > 0)
                        scopePermissionPersist = GetScopePermissionPersistance(roleAssigns, siteId, web, ScopeType.List);
                }
            }
            return scopePermissionPersist;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public ScopePermissionPersistance ExportFolderPermission(Guid siteId, Guid webId, Guid folderId)
        {
            ScopePermissionPersistance scopePermissionPersist = null;
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    // Folders are fetched by Guid from the web, and their permissions are read
                    // from the list item behind the folder, not from the SPFolder itself.
                    SPFolder folder = web.GetFolder(folderId);
                    SPRoleAssignmentCollection roleAssigns = folder.Item.RoleAssignments;
                    if (roleAssigns.Count > 0)
                        scopePermissionPersist = GetScopePermissionPersistance(roleAssigns, siteId, web, ScopeType.Folder);
                }
            }
            return scopePermissionPersist;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public ScopePermissionPersistance ExportDocumentSetPermission(Guid siteId, Guid webId, Guid documentSetId)
        {
            ScopePermissionPersistance scopePermissionPersist = null;
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    // A document set is resolved exactly like a folder, and only the ScopeType tag
                    // passed on differs.
                    SPFolder folder = web.GetFolder(documentSetId);
                    SPRoleAssignmentCollection roleAssigns = folder.Item.RoleAssignments;
                    if (roleAssigns.Count > 0)
                        scopePermissionPersist = GetScopePermissionPersistance(roleAssigns, siteId, web, ScopeType.DocumentSet);
                }
            }
            return scopePermissionPersist;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public bool ImportWebPermission(Guid siteId, Guid webId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance)
        {
            // Returns false without using any argument, so no permissions are written.
            return false;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public bool ImportListPermission(Guid siteId, Guid webId, Guid listId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance)
        {
            return false;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public bool ImportFolderPermission(Guid siteId, Guid webId, Guid folderId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance)
        {
            return false;
        }

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public bool ImportDocumentSetPermission(Guid siteId, Guid webId, Guid documentSetId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance)
        {
            return false;
        }

        #region 私有方法

        /// <summary>
        /// Builds the snapshot from an assignment collection, and the caller supplies the scope
        /// type and site id that are stamped on the result.
        /// </summary>
        private ScopePermissionPersistance GetScopePermissionPersistance(SPRoleAssignmentCollection roleAssigns, Guid siteId, SPWeb web, ScopeType scopeType)
        {
            ScopePermissionPersistance scopePermissionPersist = new ScopePermissionPersistance();
            Collection<ACLPersistance> acls = new Collection<ACLPersistance>();
            ACLPersistance acl = new ACLPersistance();
            UserTokenPersistance userToken = new UserTokenPersistance();
            Collection<PermissionLevelPersistance> permLevels = new Collection<PermissionLevelPersistance>();
            SPUser user = null;
            // The value -1 marks "not a group". IsSiteGroup resets it on every call, so user
            // entries always carry GroupId -1.
            Int32 groupId = -1;
            string memberName = string.Empty;
            bool isGroup = false;
            scopePermissionPersist.ScopeType = scopeType;
            scopePermissionPersist.SiteId = siteId;
            // ACLs is assigned only inside the loop, so an empty collection would leave it at the
            // type's default value.
            if (roleAssigns.Count > 0)
            {
                foreach (SPRoleAssignment roleAssign in roleAssigns)
                {
                    // New objects are created on every pass so that ACL entries never share a
                    // token or a permission list, and the instances created above are discarded.
                    acl = new ACLPersistance();
                    userToken = new UserTokenPersistance();
                    permLevels = new Collection<PermissionLevelPersistance>();
                    SPRoleDefinitionBindingCollection roleDefBindings = roleAssign.RoleDefinitionBindings;
                    foreach (SPRoleDefinition roleDef in roleDefBindings)
                    {
                        PermissionLevelPersistance perm = new PermissionLevelPersistance();
                        perm.Id = roleDef.Id;
                        perm.Name = roleDef.Name;
                        // The role definition's BasePermissions flags are copied as they are,
                        // alongside its Id and Name.
                        perm.Permissions = roleDef.BasePermissions;
                        permLevels.Add(perm);
                    }
                    // The member's string form serves as its name and is later compared against
                    // site group names.
                    memberName = roleAssign.Member.ToString();
                    // For example, a member named "Owners" that matches a site group with ID 5
                    // yields GroupId 5, an empty Sid and LoginName "Owners".
                    isGroup = IsSiteGroup(memberName, web, out groupId);
                    if (isGroup)
                    {
                        userToken.GroupId = groupId;
                        userToken.Sid = string.Empty;
                        userToken.LoginName = memberName;
                        acl.UserToken = userToken;
                    }
                    else
                    {
                        // Any member that is not a matching site group is treated as a user login
                        // name and resolved to an SPUser, whose Sid and LoginName go into the
                        // token.
                        user = web.EnsureUser(memberName);
                        userToken.GroupId = groupId;
                        userToken.Sid = user.Sid;
                        userToken.LoginName = user.LoginName;
                    }
                    acl.UserToken = userToken;
                    acl.PermissionLevels = permLevels;
                    acls.Add(acl);
                    // The same collection is reassigned on every iteration, so the final value
                    // holds all the entries.
                    scopePermissionPersist.ACLs = acls;
                }
            }
            return scopePermissionPersist;
        }

        /// <summary>
        /// Scans the web's SiteGroups linearly with a case-insensitive name match and stops at the
        /// first match. On no match it returns false with groupId -1.
        /// </summary>
        private bool IsSiteGroup(string memberName, SPWeb web, out int groupId)
        {
            bool result = false;
            groupId = -1;
            foreach (SPGroup group in web.SiteGroups)
            {
                if (string.Equals(group.Name, memberName, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                    groupId = group.ID;
                    break;
                }
            }
            return result;

        }
        #endregion
    }
}
