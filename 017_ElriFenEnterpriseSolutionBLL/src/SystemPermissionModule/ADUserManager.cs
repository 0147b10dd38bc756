using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.BLL.SystemPermissionModule
{
    /// <summary>
    /// Windows accounts as the farm knows them: the SID of an account ("DOMAIN\name") that is a user of a site
    /// collection of the farm's content web applications.
    /// </summary>
    public class ADUserManager : IADUser
    {
        /// <summary>The account's SID, or an empty string when no site collection knows the account.</summary>
        public string GetSid(string userLoginName)
        {
            if (string.IsNullOrEmpty(userLoginName))
                return string.Empty;
            string found = string.Empty;
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                foreach (SPWebApplication application in SPWebService.ContentService.WebApplications)
                {
                    foreach (SPSite site in application.Sites)
                    {
                        using (site)
                        {
                            foreach (SPUser user in site.RootWeb.SiteUsers)
                            {
                                if (string.Equals(user.LoginName, userLoginName, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(user.Sid))
                                {
                                    found = user.Sid;
                                    return;
                                }
                            }
                        }
                    }
                }
            });
            return found;
        }
    }
}
