// Stand-in for Microsoft.SharePoint.SPSecurity, which no registry serves: running code as the system account and
// the login that newly opened sites act for.
using System;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public static partial class SPSecurity
    {
        public delegate void CodeToRunElevated();

        [ThreadStatic] static int elevation;

        static bool catchAccessDenied = true;

        /// <summary>Runs the code so that every SPSite opened inside it acts as the system account.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            if (secureCode == null) throw new ArgumentNullException("secureCode");
            elevation++;
            try { secureCode(); }
            finally { elevation--; }
        }

        public static bool CatchAccessDeniedException
        {
            get { return catchAccessDenied; }
            set { catchAccessDenied = value; }
        }

        internal static bool IsElevated { get { return elevation > 0; } }

        /// <summary>
        /// The login the code acts for now: the system account when elevated, else (as a site's UserLoginName) the
        /// request's user, else the farm's DefaultUser, else the process's user.
        /// </summary>
        internal static string AmbientLogin
        {
            get
            {
                if (IsElevated) return SPPrincipalStore.SystemAccountLogin;
                HttpContext http = HttpContext.Current;
                if (http != null && http.User != null && http.User.Identity != null && !string.IsNullOrEmpty(http.User.Identity.Name))
                    return http.User.Identity.Name;
                return SPFarm.Local.DefaultUser ?? Environment.UserName;
            }
        }
    }
}
