using Microsoft.SharePoint;

namespace ElriFen.SharePoint.Security
{
    /// <summary>
    /// The members 008 (Permission Boost) calls on SecurityUtility; the work is done by 029's utilities of the same names.
    /// </summary>
    public partial class SecurityUtility
    {
        /// <summary>
        /// Runs the code as the web server's own process (the IIS application pool identity).
        /// </summary>
        public static void RunWithIISProcessIdentity(SPSecurity.CodeToRunElevated secureCode)
        {
            RunWithProcessIdentity(secureCode);
        }

        public static void VerifyPermissions(SPList list, SPBasePermissions permissions)
        {
            PermissionUtility.VerifyPermissions(list, permissions);
        }

        public static void RemoveWebProperty(SPWeb web, string key)
        {
            WebUtility.RemoveWebProperty(web, key);
        }

        public static void SaveListProperty(SPList list, string key, string value)
        {
            ListUtility.SaveListProperty(list, key, value);
        }
    }
}
