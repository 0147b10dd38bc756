using System;
using System.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint.Security
{
    /// <summary>
    /// The overloads that the products (001, 021, 023, 024) call with a list, a web, or a site id in a zone.
    /// </summary>
    public partial class SecurityUtility
    {
        public static void RunWithSystemAccountPrivileges(Guid siteId, SPUrlZone zone, CodeToRunElevatedWithSite secureCode)
        {
            using (SPSite site = new SPSite(siteId, zone))
            {
                RunWithSystemAccountPrivileges(site, secureCode);
            }
        }

        /// <summary>
        /// Runs the code on the same web opened as the system account.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(SPWeb web, CodeToRunElevatedWithWeb secureCode)
        {
            Guid webId = web.ID;
            RunWithSystemAccountPrivileges(web.Site, delegate(SPSite systemSite)
            {
                using (SPWeb systemWeb = systemSite.OpenWeb(webId))
                {
                    secureCode(systemWeb);
                }
            });
        }

        /// <summary>
        /// Runs the code on the same list opened as the system account.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(SPList list, CodeToRunElevatedWithList secureCode)
        {
            Guid listId = list.ID;
            RunWithSystemAccountPrivileges(list.ParentWeb, delegate(SPWeb systemWeb)
            {
                secureCode(systemWeb.Lists[listId]);
            });
        }

        /// <summary>
        /// Runs the code as the current user; when that is denied, as the system account; when that is
        /// denied too, as a site administrator.
        /// </summary>
        public static void RunWithAccountsChainPrivileges(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            RunWithoutAccessDenied(delegate()
            {
                try
                {
                    secureCode(site);
                }
                catch (Exception ex)
                {
                    if (!IsAccessDenied(ex))
                    {
                        throw;
                    }
                    try
                    {
                        RunWithSystemAccountPrivileges(site, secureCode);
                    }
                    catch (Exception systemEx)
                    {
                        if (!IsAccessDenied(systemEx))
                        {
                            throw;
                        }
                        RunWithSiteAdminPrivilege(site, secureCode);
                    }
                }
            });
        }

        public static void RunWithAccountsChainPrivileges(SPWeb web, CodeToRunElevatedWithWeb secureCode)
        {
            Guid webId = web.ID;
            RunWithAccountsChainPrivileges(web.Site, delegate(SPSite chainSite)
            {
                if (chainSite == web.Site)
                {
                    secureCode(web);
                    return;
                }
                using (SPWeb chainWeb = chainSite.OpenWeb(webId))
                {
                    secureCode(chainWeb);
                }
            });
        }

        /// <summary>
        /// Runs the code on the same web opened as a site administrator (see RunWithSiteAdminPrivilege).
        /// </summary>
        public static void RunWithSiteAdminPrivileges(SPWeb web, CodeToRunElevatedWithWeb secureCode)
        {
            Guid webId = web.ID;
            RunWithSiteAdminPrivilege(web.Site, delegate(SPSite adminSite)
            {
                using (SPWeb adminWeb = adminSite.OpenWeb(webId))
                {
                    secureCode(adminWeb);
                }
            });
        }

        public static void RunWithSiteAdminPrivileges(SPList list, CodeToRunElevatedWithList secureCode)
        {
            Guid listId = list.ID;
            RunWithSiteAdminPrivileges(list.ParentWeb, delegate(SPWeb adminWeb)
            {
                secureCode(adminWeb.Lists[listId]);
            });
        }

        private static bool IsAccessDenied(Exception ex)
        {
            return ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException);
        }
    }
}
