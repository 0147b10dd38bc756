/*
 * Base class for the remove-permission handlers. It supplies the shared steps that the handlers
 * chain together: resolving principals, opening SharePoint sites, webs, lists, folders and items
 * by id, removing group memberships and role assignments, and saving the log. Every lookup and
 * removal adds an entry to one detail list that the handler keeps. A lookup that fails logs a
 * failure and returns null instead of throwing. SaveLogs writes every collected entry under the
 * operation log it is given, so a handler calls it after its removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using Microsoft.SharePoint;
using System.Security;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    /// <summary>
    /// Concrete handlers override HandleRequest and either handle the context or pass it to
    /// Seccsessor.
    /// </summary>
    internal abstract class RemovePermissionHandler : IRemovePermissionHandler
    {
        /// <summary>
        /// Shared by all calls on this instance: lookups add failures, removals add successes and
        /// failures, and SaveLogs writes them.
        /// </summary>
        protected List<PermissionOperationLogDetailInfo> LogDetails;

        protected RemovePermissionHandler()
        {
            LogDetails = new List<PermissionOperationLogDetailInfo>();
        }

        #region IRemovePermissionHandler Members

        /// <summary>
        /// The next handler in the chain, which receives a request this handler does not take.
        /// </summary>
        public IRemovePermissionHandler Seccsessor { get; set; }

        public abstract void HandleRequest(RemovePermissionContext removePermissionContext);

        /// <summary>
        /// Removes the principal's role assignment on the object directly, with no change to
        /// AllowUnsafeUpdates and no log entry, unlike RemovePermissionDirectly.
        /// </summary>
        public void RemovePrincipalPermisson(ISecurableObject securableObject, SPPrincipal principal)
        {
            securableObject.RoleAssignments.Remove(principal);
        }

        /// <summary>
        /// Takes every listed user out of all site groups of the root web. AllowUnsafeUpdates is
        /// turned on for the changes and set back to its earlier value at the end. An exception
        /// skips that restore.
        /// </summary>
        public void RemoveGroupsUserBelongsTo(string[] logins, SPWeb rootWeb)
        {
            bool originAllowUnsafeStatus = rootWeb.AllowUnsafeUpdates;
            rootWeb.AllowUnsafeUpdates = true;
            foreach (string login in logins)
            {
                // A login that names a site group resolves to that group, and any other login goes
                // through EnsureUser; null means neither worked.
                SPPrincipal principle = GetPrincipleFromLoginName(login, rootWeb);
                if (principle != null)
                {
                    // Only users have group memberships to remove; a principal that resolves to a
                    // group is skipped and the next login is handled.
                    SPUser user = (principle is SPUser ? (principle as SPUser) : null);

                    if (user == null)
                    {
                        continue;
                    }

                    SPGroupCollection adGroups = user.Groups;
                    // At most one success entry is added per user, before the removals, no matter
                    // how many groups the user is in; a user in no groups adds none.
                    if (adGroups.Count > 0)
                    {
                        LogDetails.Add(new PermissionOperationLogDetailInfo()
                        {
                            AccountName = login,
                            ScopeName = rootWeb.Title,
                            ResultType = OperationResultType.Success,
                            Url = rootWeb.Url
                        });
                    }
                    // Removal goes through user.Groups while the loop walks a copy of the
                    // adGroups collection, so the collection is not changed under the loop.
                    foreach (SPGroup aGroup in adGroups.Cast<SPGroup>().ToList())
                    {
                        user.Groups.RemoveByID(aGroup.ID);
                    }
                }
                else
                {
                    // A login that resolves to nothing gets a failure entry whose message names
                    // the login.
                    LogDetails.Add(new PermissionOperationLogDetailInfo()
                    {
                        AccountName = login,
                        ScopeName = string.IsNullOrEmpty(rootWeb.Title) ?
                            DomainResource.Search_Result_NoTitle : rootWeb.Title,
                        ResultType = OperationResultType.Failure,
                        Url = rootWeb.Url,
                        Message = string.Format(DomainResource.Log_InvalidUser, login)
                    });
                }
            }
            rootWeb.AllowUnsafeUpdates = originAllowUnsafeStatus;
        }

        /// <summary>
        /// Removes each login's role assignment from the securable object and logs one entry per
        /// login, with scopeName and url used only for the log. AllowUnsafeUpdates is set on
        /// hostWeb for the loop and then put back to its earlier value.
        /// </summary>
        public void RemovePermissionDirectly(ISecurableObject securableObject,
            string scopeName, SPWeb hostWeb, string[] logins, string url)
        {
            SPPrincipal spUser;
            bool originAllowUnsafeStatus = hostWeb.AllowUnsafeUpdates;
            hostWeb.AllowUnsafeUpdates = true;
            foreach (string login in logins)
            {
                // Principals are resolved on hostWeb, so that web should be the one holding the
                // securable object.
                spUser = GetPrincipleFromLoginName(login, hostWeb);
                if (spUser != null)
                {
                    securableObject.RoleAssignments.Remove(spUser);
                    // Each entry gets a fresh Id, and a blank scope name is replaced with the
                    // no-title text.
                    LogDetails.Add(new PermissionOperationLogDetailInfo()
                    {
                        AccountName = login,
                        Id = Guid.NewGuid(),
                        ScopeName = string.IsNullOrEmpty(scopeName) ?
                            DomainResource.Search_Result_NoTitle : scopeName,
                        ResultType = OperationResultType.Success,
                        Url = url,
                    });
                }
                else
                {
                    LogDetails.Add(new PermissionOperationLogDetailInfo()
                    {
                        AccountName = login,
                        Id = Guid.NewGuid(),
                        ResultType = OperationResultType.Failure,
                        Message = string.Format(DomainResource.Log_InvalidUser, login),
                        ScopeName = string.IsNullOrEmpty(scopeName) ?
                            DomainResource.Search_Result_NoTitle : scopeName,
                        Url = url
                    });
                }
            }
            // An exception thrown inside the loop skips this restore.
            hostWeb.AllowUnsafeUpdates = originAllowUnsafeStatus;
        }

        /// <summary>
        /// Tries the web's site groups first, and any exception from that lookup falls back to
        /// EnsureUser. Only an SPException from the fallback is turned into null, and other
        /// exception types propagate to the caller.
        /// </summary>
        private SPPrincipal GetPrincipleFromLoginName(string loginName, SPWeb hostWeb)
        {
            try
            {
                try
                {
                    // The SiteGroups indexer throws when no group has this name, which is what
                    // moves control to the catch.
                    return hostWeb.SiteGroups[loginName];
                }
                catch (Exception)
                {
                    return PrincipalUtility.EnsureUser(hostWeb, loginName);
                }
            }
            catch (SPException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the folder with the given id, or null after logging a failure. The message uses
        /// the title when one is given and the folder id otherwise.
        /// </summary>
        public SPFolder GetSPFolder(Guid siteId, Guid webId, Guid folderId, string title)
        {
            try
            {
                // GetSPWeb is given an empty title, so its own failure entry names the web id; a
                // null web returns here without a second entry.
                SPWeb spWeb = GetSPWeb(siteId, webId, string.Empty);
                if (spWeb == null)
                {
                    return null;
                }
                SPFolder folder = spWeb.GetFolder(folderId);
                // A folder that is not found comes back with Exists false, and is turned into an
                // exception so the catch logs it.
                if (!folder.Exists)
                {
                    throw new Exception("Folder not exists.");
                }
                return folder;
            }
            catch (Exception ex)
            {
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidFolderId, folderId) :
                                string.Format(DomainResource.Log_FolderNotExits, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Reaches the folder of a folder item through list and item id. A missing list or item
        /// throws inside the try and is logged like a missing folder.
        /// </summary>
        public SPFolder GetSPItemFolder(Guid siteId, Guid webId, Guid listId, int itemFolderId, string title)
        {
            try
            {
                SPWeb spWeb = GetSPWeb(siteId, webId, string.Empty);
                if (spWeb == null)
                {
                    return null;
                }
                SPFolder itemFolder = spWeb.Lists[listId].GetItemById(itemFolderId).Folder;

                // An item with no folder, such as a plain list item, gives a null Folder and is
                // logged as a missing folder.
                if (itemFolder == null || !itemFolder.Exists)
                {
                    throw new Exception("Folder not exists.");
                }
                return itemFolder;
            }
            catch (Exception ex)
            {
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidFolderId, itemFolderId) :
                        string.Format(DomainResource.Log_FolderNotExits, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Returns the list item, or null after a logged failure; a missing list or item id throws
        /// and is caught.
        /// </summary>
        public SPListItem GetSPItem(Guid siteId, Guid webId, Guid listId, int itemId, string title)
        {
            try
            {
                SPWeb spWeb = GetSPWeb(siteId, webId, string.Empty);
                if (spWeb == null)
                {
                    return null;
                }
                SPListItem item = spWeb.Lists[listId].GetItemById(itemId);
                if (item == null)
                {
                    throw new Exception("Item not exists.");
                }
                return item;
            }
            catch (Exception ex)
            {
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidItemId, itemId) :
                                string.Format(DomainResource.Log_ItemNotExits, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// GetSPWeb is called before the try, so a failure there is logged only by GetSPWeb itself.
        /// </summary>
        public SPList GetSPList(Guid siteId, Guid webId, Guid listId, string title)
        {
            // An empty title is passed down, so a web or site failure names its id instead of this
            // list's title.
            SPWeb hostWeb = GetSPWeb(siteId, webId, string.Empty);
            try
            {
                if (hostWeb == null)
                {
                    return null;
                }
                // The web stays open, since the caller works with the list and its parent web.
                return hostWeb.Lists[listId];
            }
            catch (Exception ex)
            {
                // A list id not found in the web throws from the Lists indexer and is logged here
                // with the title, or with the id when the title is empty.
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidListId, listId) :
                                string.Format(DomainResource.Log_ListNotExits, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Opens the web with webId inside the site with siteId. A site that cannot be opened was
        /// already logged by GetSPSite, so null is returned here without a second entry.
        /// </summary>
        public SPWeb GetSPWeb(Guid siteId, Guid webId, string title)
        {
            SPSite spSite = GetSPSite(siteId);
            try
            {
                if (spSite == null)
                {
                    return null;
                }
                // The site stays open, since the web it returns belongs to it; the handler disposes
                // it when it is done.
                return spSite.OpenWeb(webId);
            }
            catch (Exception ex)
            {
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidWebId, webId) :
                                            string.Format(DomainResource.Log_WebNotExits, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Overload with an empty title, so a failure message names the site id.
        /// </summary>
        public SPSite GetSPSite(Guid siteId)
        {
            return GetSPSite(siteId, string.Empty);
        }

        /// <summary>
        /// Returns an open site, which the caller disposes. A failure of any kind is logged and
        /// gives null.
        /// </summary>
        public SPSite GetSPSite(Guid siteId, string title)
        {
            try
            {
                SPSite spSite = new SPSite(siteId);
                // A site whose root web does not exist is treated like a bad id, by throwing into
                // the catch.
                if (!spSite.RootWeb.Exists)
                {
                    throw new Exception();
                }
                return spSite;
            }
            catch (Exception)
            {
                LogDetails.Add(new PermissionOperationLogDetailInfo()
                {
                    Message = string.IsNullOrEmpty(title) ?
                        string.Format(DomainResource.Log_InvalidSiteId, siteId) :
                        string.Format(DomainResource.Log_InvalidSite, title),
                    ResultType = OperationResultType.Failure,
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Details from every lookup and removal since construction are saved, each tied to the
        /// same operation log.
        /// </summary>
        public void SaveLogs(OperationLogInfo logInfo)
        {
            foreach (var logDetail in LogDetails)
            {
                logDetail.OperationLogInfo = logInfo;
                logDetail.Save();
            }
        }

        /// <summary>
        /// Joins two URL parts, adding a slash only when neither side has one at the joint. For
        /// example, "/sites/a" and "Lists/Tasks" give "/sites/a/Lists/Tasks", and "/sites/a/" and
        /// "Lists/Tasks" give "/sites/a/Lists/Tasks".
        /// </summary>
        public string CombinUrl(string url, string urlpart)
        {
            return string.Format("{0}{1}{2}", url, (url.EndsWith("/") || urlpart.StartsWith("/") ? "" : "/"), urlpart);
        }

        #endregion
    }
}
