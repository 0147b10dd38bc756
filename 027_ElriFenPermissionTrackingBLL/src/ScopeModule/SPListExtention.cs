using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    /// <summary>
    ///     SPList class extention
    /// </summary>
    internal static class SPListExtention
    {
        /// <summary>
        ///     Get the specified list's user's effective permissions
        /// </summary>
        /// <param name="list">SPList</param>
        /// <param name="userName">User's login name</param>
        /// <returns>SPPermissionInfo</returns>
        public static SPPermissionInfo GetUserEffectivePermissionInfo(this SPList list, string userName)
        {
            // Users are resolved against the parent web, since a list has no user list of its own.
            SPUser user = list.ParentWeb.EnsureUser(userName);
            SPUserToken token = user.UserToken;
            return ScopeExtentionUtility.GetPermissions(token, list, true);
        }

        /// <summary>
        ///     Get the specified list's user's effective SPBasePermissions
        /// </summary>
        /// <param name="list">SPList</param>
        /// <param name="userName">User's login name</param>
        /// <returns>SPBasePermissions</returns>
        public static SPBasePermissions GetUserEffectivePermissions(this SPList list, string userName)
        {
            SPUser user = list.ParentWeb.EnsureUser(userName);
            SPUserToken token = user.UserToken;
            // Only the mask is returned; the assignment collection in the result is null when
            // false is passed.
            return ScopeExtentionUtility.GetPermissions(token, list, false).Permissions;
        }
    }
}
