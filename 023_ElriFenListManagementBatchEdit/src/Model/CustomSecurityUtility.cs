using System;
using System.Security.Principal;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public class CustomSecurityUtility
    {
        /// <summary>
        /// Runs the delegate with SPSecurity.CatchAccessDeniedException turned off, so an
        /// access-denied error reaches the caller as an exception instead of sending the request to
        /// the access-denied page. Every fallback below depends on seeing that exception.
        /// </summary>
        public static void RunWithoutAccessDenied(SPSecurity.CodeToRunElevated secureCode)
        {
            // Saves the current setting so the finally block can restore it. Without the restore,
            // the rest of the request would also skip the access-denied redirect.
            var oldAccessDeniedSetting = SPSecurity.CatchAccessDeniedException;
            SPSecurity.CatchAccessDeniedException = false;
            try
            {
                secureCode();
            }
            finally
            {
                // Runs on both success and failure. The setting is only changed for the length of
                // this call.
                SPSecurity.CatchAccessDeniedException = oldAccessDeniedSetting;
            }
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator).
        /// </summary>
        /// <param name="secureCode">The code to run.</param>
        public static void RunWithElevatedPrivileges(SPSecurity.CodeToRunElevated secureCode)
        {
            // First runs the code under the current identity. Only a SecurityException,
            // UnauthorizedAccessException or SPException causes a retry under
            // SPSecurity.RunWithElevatedPrivileges. Any other exception is rethrown unchanged.
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        secureCode();
                    }
                    catch (Exception ex)
                    {
                        // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                        // Many times these problems are on administration pages
                        // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                        //
                        // Hence another way to get the admin privilege.
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            // The retry runs secureCode from the start, so any work it did before
                            // the failure is done a second time. The delegate should tolerate
                            // being run twice.
                            SPSecurity.RunWithElevatedPrivileges(secureCode);
                        }
                        else
                            throw;
                    }

                });
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator) using the specified site context.
        /// </summary>
        /// <param name="siteId">The identifier of the context site.</param>
        /// <param name="secureCode">The code to run.</param>
        public delegate void CodeToRunElevatedWithSite(SPSite site);

        /// <summary>
        /// Opens a fresh SPSite inside the elevated block, because objects created before elevation
        /// keep the caller's identity. If that fails with one of the three handled exception types,
        /// it retries under the site's system account token.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, CodeToRunElevatedWithSite secureCode)
        {
            try
            {
                // The site is created and disposed inside the elevated delegate. The delegate must
                // not keep the SPSite after it returns.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                                                         {
                                                             using (SPSite site = new SPSite(siteId))
                                                             {
                                                                 secureCode(site);
                                                             }
                                                         });
            }
            catch (Exception ex)
            {
                // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                // Many times these problems are on administration pages
                // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                //
                // Hence another way to get the admin privilege.
                if (
                    ex is System.Security.SecurityException ||
                    ex is UnauthorizedAccessException ||
                    ex is SPException
                )
                {
                    // Adapts the caller's delegate to the system-account helper, which supplies
                    // its own SPSite opened with the system account token.
                    CodeToRunElevatedWithSite secureCodeWithSystemAccount =
                        delegate(SPSite siteWithSystemAccountPrivileges)
                            {
                                secureCode(siteWithSystemAccountPrivileges);
                            };
                    // This path does not go through RunWithoutAccessDenied, so
                    // CatchAccessDeniedException keeps whatever value the caller has set.
                    RunWithSystemAccountPrivileges(siteId, secureCodeWithSystemAccount);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Tries the code with the given site and the current identity first. On one of the three
        /// handled exceptions it switches to the Guid overload, which opens a new elevated site
        /// and, if needed, a system-account site. The retry therefore gets a different SPSite
        /// instance than the one passed in.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        secureCode(site);
                    }
                    catch (Exception ex)
                    {
                        // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                        // Many times these problems are on administration pages
                        // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                        //
                        // Hence another way to get the admin privilege.
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            // Only the site ID is passed on, because the original SPSite carries
                            // the caller's identity. A new instance is needed to gain the higher
                            // rights.
                            RunWithElevatedPrivileges(site.ID, secureCode);
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator) using the specified web context.
        /// </summary>
        /// <param name="siteId">The identifier of the context site.</param>
        /// <param name="webId">The identifier of the context web.</param>
        /// <param name="secureCode">The code to run.</param>
        public delegate void CodeToRunElevatedWithWeb(SPWeb web);

        /// <summary>
        /// Same escalation as the site overload, one level down. Elevated SPSite and SPWeb first,
        /// then a web opened from a system-account site. Both the site and the web are disposed
        /// when the delegate returns.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, CodeToRunElevatedWithWeb secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                                                         {
                                                             // The web is opened from the elevated site so it
                                                             // inherits the elevated identity. The using order
                                                             // disposes the web before the site.
                                                             using (SPSite site = new SPSite(siteId))
                                                             using (SPWeb web = site.OpenWeb(webId))
                                                             {
                                                                 secureCode(web);
                                                             }
                                                         });
            }
            catch (Exception ex)
            {
                // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                // Many times these problems are on administration pages
                // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                //
                // Hence another way to get the admin privilege.
                if (
                    ex is System.Security.SecurityException ||
                    ex is UnauthorizedAccessException ||
                    ex is SPException
                )
                {
                    // Opens the web from the system-account site so the delegate gets a web with
                    // system-account rights. The web is disposed here, and the site is disposed by
                    // the helper.
                    CodeToRunElevatedWithSite secureCodeWithSystemAccount =
                        delegate(SPSite siteWithSystemAccountPrivileges)
                            {
                                using (
                                    SPWeb webWithSystemAccountPrivileges = siteWithSystemAccountPrivileges.OpenWeb(webId)
                                    )
                                {
                                    secureCode(webWithSystemAccountPrivileges);
                                }
                            };
                    RunWithSystemAccountPrivileges(siteId, secureCodeWithSystemAccount);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Tries the given web as it is first. On failure it reopens it by site ID and web ID
        /// through the elevated Guid overload, so the retry receives a new SPWeb.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPWeb web, CodeToRunElevatedWithWeb secureCode)
        {
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        secureCode(web);
                    }
                    catch (Exception ex)
                    {
                        // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                        // Many times these problems are on administration pages
                        // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                        //
                        // Hence another way to get the admin privilege.
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            // web.Site and web.ID are read from the original object. That is
                            // enough to reopen the same web under another identity.
                            RunWithElevatedPrivileges(web.Site.ID, web.ID, secureCode);
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator) using the specified list context.
        /// </summary>
        /// <param name="siteId">The identifier of the context site.</param>
        /// <param name="webId">The identifier of the context web.</param>
        /// <param name="listId">The identifier of the context list</param>
        /// <param name="secureCode">The code to run.</param>
        public delegate void CodeToRunElevatedWithList(SPList list);

        /// <summary>
        /// Resolves the list by ID from a web opened with elevated rights. An ID that is not in
        /// web.Lists makes the indexer throw. That exception then goes through the same type check
        /// as a permission failure.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, Guid listId,
            CodeToRunElevatedWithList secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                                                         {
                                                             using (SPSite site = new SPSite(siteId))
                                                             using (SPWeb web = site.OpenWeb(webId))
                                                             {
                                                                 // The list is taken from the elevated web, never
                                                                 // from the caller's web, so list operations run with
                                                                 // the elevated identity.
                                                                 SPList list = web.Lists[listId];
                                                                 secureCode(list);
                                                             }
                                                         });
            }
            catch (Exception ex)
            {
                // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                // Many times these problems are on administration pages
                // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                //
                // Hence another way to get the admin privilege.
                if (
                    ex is System.Security.SecurityException ||
                    ex is UnauthorizedAccessException ||
                    ex is SPException
                )
                {
                    // Same fallback as the web overload, with the list looked up again from the
                    // system-account web.
                    CodeToRunElevatedWithSite secureCodeWithSystemAccount =
                        delegate(SPSite siteWithSystemAccountPrivileges)
                            {
                                using (
                                    SPWeb webWithSystemAccountPrivileges = siteWithSystemAccountPrivileges.OpenWeb(webId)
                                    )
                                {
                                    SPList listWithSystemAccountPrivileges = webWithSystemAccountPrivileges.Lists[listId];
                                    secureCode(listWithSystemAccountPrivileges);
                                }
                            };
                    RunWithSystemAccountPrivileges(siteId, secureCodeWithSystemAccount);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Tries the given list first. On failure it rebuilds the list context from
        /// ParentWeb.Site.ID, ParentWeb.ID and ID, and calls the Guid overload.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPList list, CodeToRunElevatedWithList secureCode)
        {
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        secureCode(list);
                    }
                    catch (Exception ex)
                    {
                        // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                        // Many times these problems are on administration pages
                        // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                        //
                        // Hence another way to get the admin privilege.
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            RunWithElevatedPrivileges(list.ParentWeb.Site.ID, list.ParentWeb.ID,
                                                      list.ID, secureCode);
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator) using the specified item context.
        /// </summary>
        /// <param name="siteId">The identifier of the context site.</param>
        /// <param name="webId">The identifier of the context web.</param>
        /// <param name="listId">The identifier of the context list</param>
        /// <param name="itemId">The identifier of the context item</param>
        /// <param name="secureCode">The code to run.</param>
        public delegate void CodeToRunElevatedWithItem(SPListItem item);

        /// <summary>
        /// Loads the item by integer ID from the elevated web. GetItemById throws for an ID that is
        /// not in the list, and that is handled like any other exception of the three checked
        /// types.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, Guid listId, int itemId,
                                                     CodeToRunElevatedWithItem secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                                                         {
                                                             using (SPSite site = new SPSite(siteId))
                                                             using (SPWeb web = site.OpenWeb(webId))
                                                             {
                                                                 // The item must come from the elevated web. An item
                                                                 // obtained under the caller's identity would save
                                                                 // with the caller's rights.
                                                                 SPListItem item = web.Lists[listId].GetItemById(itemId);
                                                                 secureCode(item);
                                                             }
                                                         });
            }
            catch (Exception ex)
            {
                // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                // Many times these problems are on administration pages
                // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                //
                // Hence another way to get the admin privilege.
                if (
                    ex is System.Security.SecurityException ||
                    ex is UnauthorizedAccessException ||
                    ex is SPException
                )
                {
                    // Fallback that loads the same item again from a web opened on the
                    // system-account site.
                    CodeToRunElevatedWithSite secureCodeWithSystemAccount =
                        delegate(SPSite siteWithSystemAccountPrivileges)
                            {
                                using (
                                    SPWeb webWithSystemAccountPrivileges = siteWithSystemAccountPrivileges.OpenWeb(webId)
                                    )
                                {
                                    SPListItem itemWithSystemAccountPrivileges =
                                        webWithSystemAccountPrivileges.Lists[listId].GetItemById(itemId);
                                    secureCode(itemWithSystemAccountPrivileges);
                                }
                            };
                    RunWithSystemAccountPrivileges(siteId, secureCodeWithSystemAccount);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Tries the given item first. On failure it rebuilds the context from Web.Site.ID, Web.ID,
        /// ParentList.ID and ID, then calls the Guid overload.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPListItem item, CodeToRunElevatedWithItem secureCode)
        {
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        secureCode(item);
                    }
                    catch (Exception ex)
                    {
                        // SHAREPOINT PERMISSIONS ARE TOO HARD TO DEAL WITH
                        // Many times these problems are on administration pages
                        // which have stuff like "\Pages\ServerError.aspx", "_admin", "_clientfiles" folders involved, bla bla bla..
                        //
                        // Hence another way to get the admin privilege.
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            RunWithElevatedPrivileges(item.Web.Site.ID, item.Web.ID, item.ParentList.ID,
                                                      item.ID, secureCode);
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// Owns the SPSite it creates and disposes it once the overload below returns. The delegate
        /// gets a separate system-account site, not this one.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(Guid siteId, CodeToRunElevatedWithSite secureCode)
        {
            using (SPSite site = new SPSite(siteId))
            {
                RunWithSystemAccountPrivileges(site, secureCode);
            }
        }

        /// <summary>
        /// Builds a site from the system account's user token. First it tries inside
        /// RunWithElevatedPrivileges. If that fails with one of the three handled types, it runs
        /// the same code after reverting to the process identity.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            // The delegate is built once and reused by both attempts. It reads site.ID only, so
            // the passed-in site's identity does not carry over.
            SPSecurity.CodeToRunElevated codeToRun = delegate()
                                                         {
                                                             // adminSite exists only to read
                                                             // SystemAccount.UserToken. It is disposed after
                                                             // systemAccountSite, which is the one handed to the
                                                             // caller.
                                                             using (
                                                                 SPSite adminSite = new SPSite(site.ID)
                                                                 )
                                                             using (
                                                                 SPSite systemAccountSite = new SPSite(site.ID,
                                                                                                       adminSite.
                                                                                                           SystemAccount.
                                                                                                           UserToken)
                                                                 )
                                                             {
                                                                 secureCode(systemAccountSite);
                                                             }
                                                         };
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        SPSecurity.RunWithElevatedPrivileges(codeToRun);
                    }
                    catch (Exception ex)
                    {
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            // Reverts the thread to the process identity. It is the last fallback,
                            // and no further retry follows it.
                            RunWithProcessIdentity(codeToRun);
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// Escalation in order: system account through RunWithSystemAccountPrivileges, then the
        /// token of the first site collection administrator found. If neither gives a token, it
        /// throws SPException with the site URL.
        /// </summary>
        public static void RunWithSiteAdminPrivilege(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            RunWithoutAccessDenied(delegate()
                {
                    try
                    {
                        // The lambda only forwards to secureCode. Failures from secureCode itself
                        // also trigger the site-admin retry.
                        RunWithSystemAccountPrivileges(site, delegateSite => secureCode(delegateSite));
                    }
                    catch (Exception ex)
                    {
                        if (
                            ex is System.Security.SecurityException ||
                            ex is UnauthorizedAccessException ||
                            ex is SPException
                            )
                        {
                            // Returns null when no user in RootWeb.SiteUsers has IsSiteAdmin set.
                            // That case is turned into an explicit SPException below.
                            SPUserToken siteAdminNativeToken = GetSiteAdminUserToken(site);
                            if (siteAdminNativeToken == null)
                                throw new SPException(string.Format("Can not get the user token of a site administrator from {0}", site.Url));

                            // A site opened with the admin token runs as that administrator. It is
                            // disposed as soon as the delegate returns.
                            using (SPSite delegateSite = new SPSite(site.ID, siteAdminNativeToken))
                            {
                                secureCode(delegateSite);
                            }
                        }
                        else
                            throw;
                    }
                });
        }

        /// <summary>
        /// WindowsIdentity.Impersonate(IntPtr.Zero) reverts the thread to the process account. Undo
        /// in finally puts the previous identity back even when secureCode throws.
        /// </summary>
        public static void RunWithProcessIdentity(SPSecurity.CodeToRunElevated secureCode)
        {
            WindowsImpersonationContext newIdentity = WindowsIdentity.Impersonate(IntPtr.Zero);
            try
            {
                secureCode();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                newIdentity.Undo();
            }
        }

        /// <summary>
        /// Runs specified code with elevated privileges (of a site administrator) using the specified web context.
        /// </summary>
        /// <param name="siteId">The identifier of the context site.</param>
        /// <param name="webId">The identifier of the context web.</param>
        /// <param name="secureCode">The code to run.</param>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, SPUser user, CodeToRunElevatedWithWeb secureCode)
        {
            // No elevation happens here. The site is opened with the given user's token, so the
            // delegate runs with that user's rights. The user must not be null.
            using (SPSite site = new SPSite(siteId, user.UserToken))
            using (SPWeb web = site.OpenWeb(webId))
            {
                secureCode(web);
            }
        }

        /// <summary>
        /// Picks the first site collection administrator in SiteUsers enumeration order, reading
        /// the list through a system-account site. Returns null if none is found.
        /// </summary>
        private static SPUserToken GetSiteAdminUserToken(SPSite site)
        {
            SPUserToken siteAdminUserToken = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
                                                     {
                                                         using (SPSite newSite = new SPSite(site.ID))
                                                             using (SPSite systemAccountSite = new SPSite(site.ID, newSite.SystemAccount.UserToken))
                                                         {
                                                             // SiteUsers is read through the system-account site,
                                                             // so the caller needs no right to enumerate users.
                                                             foreach (SPUser user in systemAccountSite.RootWeb.SiteUsers)
                                                             {
                                                                 if (user.IsSiteAdmin)
                                                                 {
                                                                     siteAdminUserToken = user.UserToken;
                                                                     // Stops at the first match. Which administrator's
                                                                     // token is used depends on enumeration order.
                                                                     break;
                                                                 }
                                                             }
                                                         }
                                                     });
            return siteAdminUserToken;
        }
    }
}
