/*
 * Runs caller-supplied SharePoint code under identities that escalate step by step, and retries
 * only when the failure is a security or unauthorized-access error. The overloads that take a live
 * SPSite, SPWeb, SPList or SPListItem first run the code as the current user. On a denial they
 * pass the object's IDs to the matching ID overload, which reopens the objects inside
 * SPSecurity.RunWithElevatedPrivileges. If that is also denied, the ID overloads fall back to
 * RunWithSystemAccountPrivileges, which opens the site with the system account token and, on a
 * further denial, runs again after reverting to the process identity. The same delegate can
 * therefore run once per level, so it must tolerate being repeated after a partial run.
 */
using System;
using Microsoft.SharePoint;
using System.Security.Principal;
using System.Security;

namespace ElriFen.SharePoint.Security
{
    public partial class SecurityUtility
    {
        /// <summary>
        /// Runs the code with SPSecurity.CatchAccessDeniedException turned off, so a denied access
        /// reaches the surrounding catch blocks as an exception instead of being handled by
        /// SharePoint.
        /// </summary>
        public static void RunWithoutAccessDenied(SPSecurity.CodeToRunElevated secureCode)
        {
            // The caller's setting is saved so the finally block can restore it even when the code
            // throws; nested calls each restore the value they found.
            bool catchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
            //disable the catch of the AccessDeniedException.
            SPSecurity.CatchAccessDeniedException = false;
            try
            {
                secureCode();
            }
            finally
            {
                //restore the setting.
                SPSecurity.CatchAccessDeniedException = catchAccessDeniedException;
            }
        }

        /// <summary>
        /// Tries the code as the current user and reruns the same delegate through
        /// SPSecurity.RunWithElevatedPrivileges only on a denial; any other exception is rethrown
        /// unchanged.
        /// </summary>
        public static void RunWithElevatedPrivileges(SPSecurity.CodeToRunElevated secureCode)
        {
            RunWithoutAccessDenied(delegate()
            {
                try
                {
                    secureCode();
                }
                catch (Exception ex)
                {
                    // This filter recurs in every method: only these three shapes of failure count
                    // as a denial worth retrying at a higher level.
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        SPSecurity.RunWithElevatedPrivileges(secureCode);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Opens a fresh SPSite from the ID inside the elevated block so the object carries the
        /// elevated identity, and disposes it when the code returns. Exceptions from the code
        /// surface here, so a denial leads to the system-account path and any other error is
        /// rethrown.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, CodeToRunElevatedWithSite secureCode)
        {
            try
            {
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
                if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    // The code then receives a site reopened by ID with the system account token.
                    RunWithSystemAccountPrivileges(siteId, siteWithSystemAccountPrivileges => {
                        secureCode(siteWithSystemAccountPrivileges);
                    });
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The code first runs against the caller's own SPSite, which the caller keeps owning. The
        /// retry passes only site.ID, so no object bound to the denied identity is reused.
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
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        RunWithElevatedPrivileges(site.ID, secureCode);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Follows the same escalation as the site-ID overload but also opens the web with
        /// OpenWeb(webId). Both objects are disposed when the code returns, so the code must not
        /// keep references to them.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId,
            Guid webId, CodeToRunElevatedWithWeb secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite site = new SPSite(siteId))
                    {
                        using (SPWeb web = site.OpenWeb(webId))
                        {
                            secureCode(web);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    RunWithSystemAccountPrivileges(siteId, siteWithSystemAccountPrivileges => {
                        // The web is opened from the system-account site, so it carries that
                        // identity too.
                        using (SPWeb web = siteWithSystemAccountPrivileges.OpenWeb(webId))
                        {
                            secureCode(web);
                        }
                    });
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The retry reads web.Site.ID and web.ID from the caller's web and reopens both under
        /// elevation.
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
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        RunWithElevatedPrivileges(web.Site.ID, web.ID, 
                            secureCode);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Resolves the list by its Guid from the reopened web. Only the site and web are in using
        /// blocks; the list is reached through the web.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, 
            Guid webId, Guid listId, CodeToRunElevatedWithList secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite site = new SPSite(siteId))
                    {
                        using (SPWeb web = site.OpenWeb(webId))
                        {
                            SPList list = web.Lists[listId];
                            secureCode(list);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    RunWithSystemAccountPrivileges(siteId, 
                        siteWithSystemAccountPrivileges =>
                        {
                            using (SPWeb web = siteWithSystemAccountPrivileges.OpenWeb(webId))
                            {
                                SPList list = web.Lists[listId];
                                secureCode(list);
                            }
                        });
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The retry uses the parent web's site ID, the web ID and list.ID.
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
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        RunWithElevatedPrivileges(list.ParentWeb.Site.ID, list.ParentWeb.ID,
                            list.ID, secureCode);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the item with GetItemById from the reopened list, and uses the same four IDs
        /// again for the system-account fallback.
        /// </summary>
        public static void RunWithElevatedPrivileges(Guid siteId, 
            Guid webId, Guid listId, int itemId, CodeToRunElevatedWithItem secureCode)
        {
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite site = new SPSite(siteId))
                    {
                        using (SPWeb web = site.OpenWeb(webId))
                        {
                            SPList list = web.Lists[listId];
                            SPListItem item = list.GetItemById(itemId);
                            secureCode(item);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                {
                    RunWithSystemAccountPrivileges(siteId, 
                        siteWithSystemAccountPrivileges =>
                        {
                            using (SPWeb web = siteWithSystemAccountPrivileges.OpenWeb(webId))
                            {
                                SPList list = web.Lists[listId];
                                SPListItem item = list.GetItemById(itemId);
                                secureCode(item);
                            }
                        });
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The retry passes item.Web.Site.ID, item.Web.ID, item.ParentList.ID and item.ID, so an
        /// item read as the current user is reloaded under the higher identity.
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
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        RunWithElevatedPrivileges(item.Web.Site.ID, item.Web.ID,
                            item.ParentList.ID, item.ID, secureCode);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Opens an SPSite by ID under the current identity only to hand it on, and disposes it
        /// when the call completes.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(Guid siteId, CodeToRunElevatedWithSite secureCode)
        {
            using (SPSite site = new SPSite(siteId))
            {
                RunWithSystemAccountPrivileges(site, secureCode);
            }
        }

        /// <summary>
        /// Only site.ID is used here: the code receives a separate SPSite opened with the system
        /// account token, never the caller's instance.
        /// </summary>
        public static void RunWithSystemAccountPrivileges(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            SPSecurity.CodeToRunElevated codeToRun = delegate()
            {
                // This site is opened inside the elevated context so its SystemAccount.UserToken
                // can be read and used to open sysAdminSite. Both sites are disposed before the
                // delegate returns.
                using (SPSite trustedSite = new SPSite(site.ID))
                {
                    using (SPSite sysAdminSite = new SPSite(site.ID,
                           trustedSite.SystemAccount.UserToken))
                    {
                        secureCode(sysAdminSite);
                    }
                }

            };
            RunWithoutAccessDenied(delegate()
            {
                try
                {
                    // On a denial, the same codeToRun, token lookup included, is run again as the
                    // process identity.
                    SPSecurity.RunWithElevatedPrivileges(codeToRun);
                }
                catch (Exception ex)
                {
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        //If the exception is a SecurityException or 
                        //UnauthorizedAccessException, we just need to run the code 
                        //process identity.
                        RunWithProcessIdentity(codeToRun);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Tries the system-account path first. Only if that is denied does it find a site
        /// collection administrator and run the code on a site opened with that user's token. This
        /// last run happens outside any elevation.
        /// </summary>
        public static void RunWithSiteAdminPrivilege(SPSite site, CodeToRunElevatedWithSite secureCode)
        {
            RunWithoutAccessDenied(delegate()
            {
                try
                {
                    RunWithSystemAccountPrivileges(site, delegateSite =>
                    {
                        secureCode(delegateSite);
                    });
                }
                catch (Exception ex)
                {
                    if (ex is SecurityException || ex is UnauthorizedAccessException || (ex is SPException && ex.InnerException is UnauthorizedAccessException))
                    {
                        SPUserToken siteAdminUserToken = GetSiteAdminUserToken(site);
                        // A null token means no user in RootWeb.SiteUsers has IsSiteAdmin set, and
                        // an SPException naming the site URL is thrown.
                        if (siteAdminUserToken == null)
                        {
                            throw new SPException(string.Format("Can not get the user token " +
                                "of a site administrator from {0}", site.Url));
                        }
                        using (SPSite siteAsSiteAdmin = new SPSite(site.ID, siteAdminUserToken))
                        {
                            secureCode(siteAsSiteAdmin);
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Impersonating IntPtr.Zero stops impersonation, so the code runs as the process account.
        /// Undo in the finally block restores the earlier impersonation even when the code throws,
        /// and the exception is rethrown as it was.
        /// </summary>
        public static void RunWithProcessIdentity(SPSecurity.CodeToRunElevated secureCode)
        {
            WindowsImpersonationContext original =
            WindowsIdentity.Impersonate(IntPtr.Zero);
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
                original.Undo();
            }
        }

        /// <summary>
        /// Get a user token of a site admin.
        /// </summary>
        private static SPUserToken GetSiteAdminUserToken(SPSite site)
        {
            // Stays null if no administrator is found. The first IsSiteAdmin user in SiteUsers
            // order wins, read while the site is opened as the system account.
            SPUserToken siteAdminUserToken = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite trustedSite = new SPSite(site.ID))
                {
                    using (SPSite delegateSite = new SPSite(site.ID, trustedSite.SystemAccount.UserToken))
                    {
                        foreach (SPUser user in delegateSite.RootWeb.SiteUsers)
                        {
                            if (user.IsSiteAdmin)
                            {
                                siteAdminUserToken = user.UserToken;
                                break;
                            }
                        }
                    }
                }
            });
            return siteAdminUserToken;
        }

        /// <summary>
        /// These are the callback shapes for the overloads. An object the helper opened itself is
        /// only valid for the duration of the callback.
        /// </summary>
        public delegate void CodeToRunElevatedWithItem(SPListItem item);
        public delegate void CodeToRunElevatedWithList(SPList list);
        public delegate void CodeToRunElevatedWithSite(SPSite site);
        public delegate void CodeToRunElevatedWithWeb(SPWeb web);
    }
}
