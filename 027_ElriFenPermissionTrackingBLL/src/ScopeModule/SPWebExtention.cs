using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    /// <summary>
    ///     SPWeb class extention
    /// </summary>
    internal static class SPWebExtention
    {
        /// <summary>
        ///     Get the specified web's user's effective permissions
        /// </summary>
        /// <param name="web">SPWeb</param>
        /// <param name="userName">User's login name</param>
        /// <returns>SPPermissionInfo</returns>
        public static SPPermissionInfo GetUserEffectivePermissionInfo(this SPWeb web, string userName)
        {
            // EnsureUser can add the login to the web's user list if it is missing, so this call
            // may write to the site.
            SPUser user = web.EnsureUser(userName);
            SPUserToken token = user.UserToken;
            
            // Passing true also collects the role assignments that grant the rights.
            return ScopeExtentionUtility.GetPermissions(token, web, true);
        }

        /// <summary>
        ///     Get the specified web's user's effective SPBasePermissions
        /// </summary>
        /// <param name="web">SPWeb</param>
        /// <param name="userName">User's login name</param>
        /// <returns>SPBasePermissions</returns>
        public static SPBasePermissions GetUserEffectivePermissions(this SPWeb web, string userName)
        {
            SPUser user = web.EnsureUser(userName);
            SPUserToken token = user.UserToken;

            // Passing false skips assignment lookup, so only the permission mask is built.
            return ScopeExtentionUtility.GetPermissions(token, web, false).Permissions;
        }
    }
}
