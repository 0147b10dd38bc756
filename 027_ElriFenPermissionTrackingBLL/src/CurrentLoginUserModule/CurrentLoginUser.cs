/*
 * Answers permission questions for one login name against a web, a list or a folder item. Each
 * check reads that object's effective permissions for the name and tests that every required bit
 * is set. Viewing a web also passes when the user holds a Limited Access (Guest type) role
 * directly on the web.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.CurrentLoginUser;

namespace ElriFen.PermissionTracking.BLL.CurrentLoginUserModule
{
    public class CurrentLoginUser : ICurrentLoginUser
    {
        public string CurrentUserLoginName { get; private set; }

        public CurrentLoginUser(string loginName)
        {
            CurrentUserLoginName = loginName;
        }

        public bool DoesCurrentUserHasEnumeratePermissionsOnWeb(SPWeb web)
        {
            // Masking and then comparing with the flag means only that bit matters. For example, a
            // mask holding Open and EnumeratePermissions passes, and one holding only Open does
            // not.
            return (web.GetUserEffectivePermissions(CurrentUserLoginName) & SPBasePermissions.EnumeratePermissions) == SPBasePermissions.EnumeratePermissions;
        }

        public bool DoesCurrentUserHasEnumeratePermissionsOnList(SPWeb web, Guid listId)
        {
            var list = web.Lists[listId];
            return (list.GetUserEffectivePermissions(CurrentUserLoginName) & SPBasePermissions.EnumeratePermissions) == SPBasePermissions.EnumeratePermissions;
        }

        public bool DoesCurrentUserHasPermissionsToViewWeb(SPWeb web)
        {
            var viewPermission = SPBasePermissions.Open | SPBasePermissions.ViewPages;
            // Both Open and ViewPages must be present. A mask with only Open gives false here and
            // falls back to the limited-access scan.
            var result = (viewPermission & web.GetUserEffectivePermissions(CurrentUserLoginName)) == viewPermission;

            return result || ContainsLimitedAccess(web);
        }

        public bool DoesCurrentUserHasPermissionsToViewList(SPWeb web, Guid listId)
        {
            var list = web.Lists[listId];

            // Lists and folders also require ViewFormPages and have no limited-access fallback.
            var basePermissions = SPBasePermissions.Open | SPBasePermissions.ViewPages | SPBasePermissions.ViewFormPages;
            return (list.GetUserEffectivePermissions(CurrentUserLoginName) & basePermissions) == basePermissions;
        }

        public bool DoesCurrentUserHasEnumeratePermissionsOnFolder(SPWeb web, Guid listId, Guid folderId)
        {
            // The folder is looked up by its unique id within the given list, so folderId must
            // belong to that list.
            var folder = web.Lists[listId].GetItemByUniqueId(folderId);
            return (folder.GetUserEffectivePermissions(CurrentUserLoginName) & SPBasePermissions.EnumeratePermissions) == SPBasePermissions.EnumeratePermissions;
        }

        public bool DoesCurrentUserHasPermissionsToViewFolder(SPWeb web, Guid listId, Guid folderId)
        {
            var folder = web.Lists[listId].GetItemByUniqueId(folderId);
            var basePermissions = SPBasePermissions.Open | SPBasePermissions.ViewPages | SPBasePermissions.ViewFormPages;
            return (folder.GetUserEffectivePermissions(CurrentUserLoginName) & basePermissions) == basePermissions;
        }

        private bool ContainsLimitedAccess(SPWeb web)
        {
            var result = false;
            foreach (SPRoleAssignment assignment in web.RoleAssignments)
            {
                // Only assignments whose member login equals the name exactly are counted; a role
                // held through group membership is not seen here.
                if (assignment.Member.LoginName == CurrentUserLoginName)
                {
                    foreach (SPRoleDefinition roleDefinition in assignment.RoleDefinitionBindings)
                    {
                        if (roleDefinition.Type == SPRoleType.Guest)
                        {
                            result = true;
                            // This break only ends the scan of one assignment's bindings. The
                            // outer loop keeps going, but result can no longer turn back to false.
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
