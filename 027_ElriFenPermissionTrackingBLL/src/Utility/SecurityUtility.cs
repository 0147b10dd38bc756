/*
 * Runs caller-supplied code against SharePoint sites, webs, lists or items, and raises the
 * privilege level step by step whenever the code fails with an access error. Each overload that
 * takes an object first runs the delegate as the current user, with
 * SPSecurity.CatchAccessDeniedException turned off. If that is denied, it reopens the object by
 * its IDs and retries under SPSecurity.RunWithElevatedPrivileges. The ID-based overloads then fall
 * back to a site opened with the system account's user token, and that path falls back again to
 * the process identity. RunWithSiteAdminPrivilege adds a last step that uses the token of a site
 * administrator.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Security.Principal;

namespace ElriFen.PermissionTracking.BLL.Utility
{
    public class SecurityUtility
    {
        /// <summary>
        /// Saves the static SPSecurity.CatchAccessDeniedException flag, clears it while the
        /// delegate runs and then writes the saved value back. Access errors inside the delegate
        /// therefore reach the callers' catch blocks as exceptions.
        /// </summary>
        public static void RunWithoutAccessDenied(SPSecurity.CodeToRunElevated secureCode)
        {
            bool catchAccessDeniedExceptionValue = SPSecurity.CatchAccessDeniedException;

            // While this flag is set, SharePoint handles access-denied conditions itself instead
            // of throwing them. The fallback logic in every overload depends on actually seeing
            // the exception.
            SPSecurity.CatchAccessDeniedException = false;
            secureCode();
            SPSecurity.CatchAccessDeniedException = catchAccessDeniedExceptionValue;
        }

        /// <summary>
        /// Tries the delegate as the current user and, on an access error, runs the same delegate
        /// again under SPSecurity.RunWithElevatedPrivileges. The delegate can therefore execute
        /// twice, and work it finished before failing is not rolled back.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPSecurity.CodeToRunElevated secureCode)
        {

            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    secureCode();
                }


                catch (Exception ex)
                {
                    // This test is repeated in every overload. A SecurityException, an
                    // UnauthorizedAccessException, or an SPException whose InnerException is an
                    // UnauthorizedAccessException counts as access denied. Any other exception is
                    // rethrown with a bare throw, which keeps its original stack trace.
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        SPSecurity.RunWithElevatedPrivileges(secureCode);
                    }
                    else
                        throw;
                }
                #endregion
            });
        }

        /// <summary>
        /// Creates the SPSite inside the elevated block, so the site carries the elevated identity,
        /// and disposes it when the delegate returns. If elevation itself is denied, the same
        /// delegate is passed on to the system-account path.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, SPUrlZone urlZone, CodeToRunElevatedWithSite secureCode)
        {
            SPSecurity.CodeToRunElevated codeToRun = delegate()
            {
                using (SPSite theSite = new SPSite(siteId, urlZone))
                {
                    secureCode(theSite);
                }
            };
            #region Try-Catch
            try
            {
                SPSecurity.RunWithElevatedPrivileges(codeToRun);
            }


            catch (Exception ex)
            {
                if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    // This wrapper only forwards the system-account site to the caller's delegate
                    // unchanged.
                    CodeToRunElevatedWithSite siteCodeToRun = delegate(SPSite siteWithSystemAccountPrivileges)
                    {
                        secureCode(siteWithSystemAccountPrivileges);
                    };
                    RunWithSystemAccountPrivileges(siteId, urlZone, siteCodeToRun);
                }
                else
                    throw;
            }
            #endregion
        }

        /// <summary>
        /// The delegate first receives the caller's own site instance. Only after an access error
        /// is the site reopened by site.ID and passed again, so the delegate cannot assume it gets
        /// the same instance on retry.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPSite site, SPUrlZone urlZone, CodeToRunElevatedWithSite secureCode)
        {
            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    secureCode(site);
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        // The retry uses a freshly opened site because an SPSite opened under the
                        // current user keeps that user's rights, even inside an elevated block.
                        RunWithElevatedPrivileges(site.ID, urlZone, secureCode);
                    }
                    else
                        throw;
                }
                #endregion
            });
        }

        /// <summary>
        /// Follows the same chain as the site overload but also opens the web by webId inside the
        /// elevated site. The web is disposed before its site once the delegate returns.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, SPUrlZone urlZone, CodeToRunElevatedWithWeb secureCode)
        {
            SPSecurity.CodeToRunElevated codeToRun = delegate()
            {
                using (SPSite theSite = new SPSite(siteId, urlZone))
                {
                    using (SPWeb theWeb = theSite.OpenWeb(webId))
                    {
                        secureCode(theWeb);
                    }
                }
            };

            #region Try-Catch
            try
            {
                SPSecurity.RunWithElevatedPrivileges(codeToRun);
            }


            catch (Exception ex)
            {
                if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    // In the fallback, the web is opened from the system-account site it is given,
                    // so it inherits that site's token.
                    CodeToRunElevatedWithSite siteCodeToRun = delegate(SPSite siteWithSystemAccountPrivileges)
                    {
                        using (SPWeb theWeb = siteWithSystemAccountPrivileges.OpenWeb(webId))
                        {
                            secureCode(theWeb);
                        }
                    };
                    RunWithSystemAccountPrivileges(siteId, urlZone, siteCodeToRun);
                }
                else
                    throw;
            }
            #endregion
        }

        public static void RunWithElevatedPrivileges(SPWeb web, SPUrlZone urlZone, CodeToRunElevatedWithWeb secureCode)
        {
            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    // The first attempt uses the caller's web object, with whatever rights its
                    // creator had.
                    secureCode(web);
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        // web.Site.ID and web.ID are read from the original object after the
                        // failure, still as the current user.
                        RunWithElevatedPrivileges(web.Site.ID, web.ID, urlZone, secureCode);
                    }
                    else
                        throw;
                }
                #endregion
            });
        }

        /// <summary>
        /// Looks up the list by GUID in the reopened web's Lists collection. The list belongs to
        /// that web and stops being usable once the web is disposed, so the delegate should not
        /// hold on to it.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, Guid listId, SPUrlZone urlZone, CodeToRunElevatedWithList secureCode)
        {
            SPSecurity.CodeToRunElevated codeToRun = delegate()
            {
                using (SPSite theSite = new SPSite(siteId, urlZone))
                {
                    using (SPWeb theWeb = theSite.OpenWeb(webId))
                    {
                        // The list is not disposed separately; it is released together with
                        // theWeb.
                        SPList theList = theWeb.Lists[listId];
                        secureCode(theList);
                    }
                }
            };

            #region Try-Catch
            try
            {
                SPSecurity.RunWithElevatedPrivileges(codeToRun);
            }


            catch (Exception ex)
            {
                if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    CodeToRunElevatedWithSite siteCodeToRun = delegate(SPSite siteWithSystemAccountPrivileges)
                    {
                        using (SPWeb theWeb = siteWithSystemAccountPrivileges.OpenWeb(webId))
                        {
                            SPList theList = theWeb.Lists[listId];
                            secureCode(theList);
                        }
                    };
                    RunWithSystemAccountPrivileges(siteId, urlZone, siteCodeToRun);
                }
                else
                    throw;
            }
            #endregion
        }

        /// <summary>
        /// Unlike the site and web overloads, this one takes the delegate before the URL zone.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPList list, CodeToRunElevatedWithList secureCode, SPUrlZone urlZone)
        {
            RunWithoutAccessDenied(delegate()
            {
                #region Try catch
                try
                {
                    secureCode(list);
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        // The three IDs come from the original list's ParentWeb and Site chain and
                        // rebuild the same list under elevation.
                        RunWithElevatedPrivileges(list.ParentWeb.Site.ID, list.ParentWeb.ID, list.ID, urlZone, secureCode);
                    }
                    else
                        throw;
                }
                #endregion
            });

        }

        /// <summary>
        /// On top of the list lookup, the item is loaded with GetItemById(itemId). The delegate
        /// therefore sees field values freshly read under the new identity, not the caller's
        /// in-memory copy.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, Guid listId, int itemId, SPUrlZone urlZone, CodeToRunElevatedWithItem secureCode)
        {
            SPSecurity.CodeToRunElevated codeToRun = delegate()
            {
                using (SPSite theSite = new SPSite(siteId, urlZone))
                {
                    using (SPWeb theWeb = theSite.OpenWeb(webId))
                    {
                        SPList theList = theWeb.Lists[listId];
                        SPListItem theItem = theList.GetItemById(itemId);
                        secureCode(theItem);
                    }
                }
            };

            #region Try-Catch
            try
            {
                SPSecurity.RunWithElevatedPrivileges(codeToRun);
            }


            catch (Exception ex)
            {
                if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    CodeToRunElevatedWithSite siteCodeToRun = delegate(SPSite siteWithSystemAccountPrivileges)
                    {
                        using (SPWeb theWeb = siteWithSystemAccountPrivileges.OpenWeb(webId))
                        {
                            SPList theList = theWeb.Lists[listId];
                            SPListItem theItem = theList.GetItemById(itemId);
                            secureCode(theItem);
                        }
                    };
                    RunWithSystemAccountPrivileges(siteId, urlZone, siteCodeToRun);
                }
                else
                    throw;
            }
            #endregion
        }

        /// <summary>
        /// If the first attempt is denied, changes the delegate made to the caller's item are not
        /// carried over to the reloaded item given on retry.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPListItem item, CodeToRunElevatedWithItem secureCode, SPUrlZone urlZone)
        {
            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    secureCode(item);
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        // item.Web and item.ParentList supply the IDs, and item.ID selects the
                        // same row in the reopened list.
                        RunWithElevatedPrivileges(item.Web.Site.ID, item.Web.ID, item.ParentList.ID, item.ID, urlZone, secureCode);
                    }
                    else
                        throw;
                }
                #endregion
            });

        }

        /// <summary>
        /// Opens a site only to hand it to the SPSite overload, which uses nothing but its ID. The
        /// outer site stays open until the whole fallback chain has finished.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(Guid siteId, SPUrlZone urlZone, CodeToRunElevatedWithSite secureCode)
        {
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                RunWithSystemAccountPrivileges(site, urlZone, secureCode);
            }
        }

        /// <summary>
        /// Opens two sites in sequence. theSite is created under elevation only to read
        /// SystemAccount.UserToken. systemSite is then opened with that token, so the delegate runs
        /// as the site's system account whatever the caller's identity. If
        /// RunWithElevatedPrivileges is denied, the same block runs under the process identity
        /// instead.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(SPSite site, SPUrlZone urlZone, CodeToRunElevatedWithSite secureCode)
        {
            SPSecurity.CodeToRunElevated runAsElevated = delegate()
            {
                using (SPSite theSite = new SPSite(site.ID, urlZone))
                {
                    using (SPSite systemSite = new SPSite(site.ID, urlZone, theSite.SystemAccount.UserToken))
                    {
                        secureCode(systemSite);
                    }
                }
            };
            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    SPSecurity.RunWithElevatedPrivileges(runAsElevated);
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                            || ex is UnauthorizedAccessException
                            || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        RunWithProcessIdentity(runAsElevated);
                    }
                    else
                        throw;
                }
                #endregion
            });
        }

        /// <summary>
        /// Tries the system-account chain first. If that still ends in an access error, it looks up
        /// a site-administrator token and opens the site as that user.
        /// </summary>
        public static void RunWithSiteAdminPrivilege(SPSite site, CodeToRunElevatedWithSite secureCode, SPUrlZone urlZone)
        {
            RunWithoutAccessDenied(delegate()
            {
                #region Try-Catch
                try
                {
                    RunWithSystemAccountPrivileges(site, urlZone, delegate(SPSite thisElevatedSite)
                    {
                        secureCode(thisElevatedSite);
                    });
                }


                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException
                        || ex is UnauthorizedAccessException
                        || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        SPUserToken siteAdminToken = GetSiteAdminUserToken(site, urlZone);
                        // A null token means no site user has IsSiteAdmin set. In that case an
                        // SPException naming the site URL is thrown instead of calling the
                        // delegate.
                        if (siteAdminToken == null)
                            throw new SPException(string.Format("Can not get the user token of a site administrator from {0}", site.Url));
                        // Unlike the other fallbacks, this final attempt is not wrapped again, so
                        // any error from the delegate propagates to the caller.
                        using (SPSite delegateSite = new SPSite(site.ID, urlZone, siteAdminToken))
                        {
                            secureCode(delegateSite);
                        }
                    }
                    else
                        throw;
                }
                #endregion
            });
        }

        /// <summary>
        /// Impersonate(IntPtr.Zero) reverts the current thread to the process's own Windows
        /// identity and returns a context for the previous identity.
        /// </summary>
        public static void RunWithProcessIdentity(SPSecurity.CodeToRunElevated secureCode)
        {

            WindowsImpersonationContext processIdentity = WindowsIdentity.Impersonate(IntPtr.Zero);

            #region Try-Catch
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
                // Undo runs in finally, so the earlier thread identity is restored even when the
                // delegate throws.
                processIdentity.Undo();
            }
            #endregion
        }

        /// <summary>
        /// Opens the site and web with the given user's token and has no fallback. The delegate
        /// runs with exactly that user's permissions, and access errors propagate unchanged.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, Guid webId, SPUser user, SPUrlZone urlZone, CodeToRunElevatedWithWeb secureCode)
        {
            using (SPSite userSite = new SPSite(siteId, urlZone, user.UserToken))
            {
                using (SPWeb userWeb = userSite.OpenWeb(webId))
                {
                    secureCode(userWeb);
                }
            }
        }

        /// <summary>
        /// Enumerates the root web's SiteUsers under the system account and returns the token of
        /// the first user whose IsSiteAdmin is true, or null when there is none. Which
        /// administrator is chosen depends on the collection's enumeration order.
        /// </summary>
        private static SPUserToken GetSiteAdminUserToken(SPSite site, SPUrlZone urlZone)
        {
            // Declared outside the anonymous delegate so that the value assigned inside the
            // elevated block can still be read after it returns.
            SPUserToken siteAdminUserToken = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite theSite = new SPSite(site.ID, urlZone))
                {
                    using (SPSite systemSite = new SPSite(site.ID, urlZone, theSite.SystemAccount.UserToken))
                    {
                        foreach (SPUser theUser in systemSite.RootWeb.SiteUsers)
                        {
                            if (theUser.IsSiteAdmin)
                            {
                                siteAdminUserToken = theUser.UserToken;
                                // Stops at the first administrator, so with several administrators
                                // only the earliest one in enumeration order is used.
                                break;
                            }
                        }
                    }
                }
            });
            return siteAdminUserToken;
        }

        /// <summary>
        /// Callback signatures for the overloads. The object passed in is opened and disposed by
        /// the helper, so callers should not keep it after the callback returns.
        /// </summary>
        public delegate void CodeToRunElevatedWithItem(SPListItem item);

        public delegate void CodeToRunElevatedWithList(SPList list);

        public delegate void CodeToRunElevatedWithSite(SPSite site);

        public delegate void CodeToRunElevatedWithWeb(SPWeb web);

    }
}
