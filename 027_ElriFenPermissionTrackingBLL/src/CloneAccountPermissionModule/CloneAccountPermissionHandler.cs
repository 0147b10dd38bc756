/*
 * Base class for handlers that clone one account's SharePoint permissions onto one or more target
 * accounts, saving each outcome as a detail row of a shared operation log. Subclasses implement
 * HandleRequest and set OperationLog, Scope and Url before using the helpers: Log reads
 * OperationLog, and CopyDirectlyPermission reports against Scope and Url. The Get...ById helpers
 * open a site, web, list or item and, on failure, log a Fail entry before throwing.
 * CopyDirectlyPermission first runs CopyGroup, which copies the source user's SharePoint group
 * memberships once per context. It then copies role assignments on the given object when that
 * object has unique ones.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using Castle.ActiveRecord;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
using ElriFen.PermissionTracking.BLL.SecurableObjectModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    abstract class CloneAccountPermissionHandler : ICloneAccountPermissionHandler
    {
        #region Protected Methods

        /// <summary>
        /// Parent log that every entry from Log attaches to; it must be set before Log runs,
        /// because Log adds to its detail collection.
        /// </summary>
        protected OperationLogInfo OperationLog{ get; set; }

        /// <summary>
        /// Scope name and URL written into the entries that CopyDirectlyPermission logs; the
        /// subclass sets them for the object being processed.
        /// </summary>
        protected string Scope { get; set; }

        protected string Url { get; set; }

        /// <summary>
        /// Builds a detail row from the arguments and links it to OperationLog both ways, through
        /// its OperationLogInfo and the log's detail collection. It saves the row right away, so
        /// each outcome is stored as it happens.
        /// </summary>
        protected void Log(string targetUser, string scope, string url, OperationResultType resultType, string message)
        {
            PermissionOperationLogDetailInfo permissionOperationLogDetailInfo = new PermissionOperationLogDetailInfo();
            permissionOperationLogDetailInfo.AccountName = targetUser;
            permissionOperationLogDetailInfo.ScopeName = scope;
            permissionOperationLogDetailInfo.Url = url;
            permissionOperationLogDetailInfo.ResultType = resultType;
            permissionOperationLogDetailInfo.Message = message;
            permissionOperationLogDetailInfo.OperationLogInfo = OperationLog;
            OperationLog.OperationLogDetailInfos.Add(permissionOperationLogDetailInfo);
            permissionOperationLogDetailInfo.Save();
        }

        /// <summary>
        /// Opens a site in the given URL zone. On any failure it logs a Fail entry with the scope
        /// and no account or URL, then throws a new exception with the same formatted message and
        /// the original as inner exception. The caller owns and disposes the returned SPSite.
        /// </summary>
        protected SPSite GetSiteById(Guid siteId,SPUrlZone urlZone, string scope)
        {
            SPSite site = null;
            try
            {
                site = new SPSite(siteId, urlZone);
            }
            catch (Exception ex)
            {
                Log(string.Empty, scope, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidSiteId, siteId));
                throw new Exception(string.Format(DomainResource.Log_InvalidSiteId, siteId),ex);
            }
            return site;
        }

        /// <summary>
        /// Same lookup, with an empty scope in the failure entry.
        /// </summary>
        protected SPSite GetSiteById(Guid siteId, SPUrlZone urlZone)
        {
            return GetSiteById(siteId, urlZone, string.Empty);
        }

        /// <summary>
        /// Opens a subweb by id, logging and throwing like GetSiteById; the caller disposes the
        /// returned SPWeb.
        /// </summary>
        protected SPWeb GetWebById(SPSite site, Guid webId, string scope)
        {
            SPWeb web = null;
            try
            {
                web = site.OpenWeb(webId);
            }
            catch (Exception ex)
            {
                Log(string.Empty, scope, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidWebId, webId));
                throw new Exception(string.Format(DomainResource.Log_InvalidWebId, webId),ex);
            }
            return web;
        }

        /// <summary>
        /// Looks the list up in the web's Lists collection. On failure the list title is used both
        /// as the scope and in the message, and the caught exception is thrown again.
        /// </summary>
        protected SPList GetListById(SPWeb web, Guid listId,string listTitle)
        {
            SPList list = null;
            try
            {
                list = web.Lists[listId];
            }
            catch (Exception ex)
            {
                Log(string.Empty, listTitle, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidListScope, listTitle));
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Resolves the item through its list and unique id; failures are logged with the item
        /// title as scope and thrown again.
        /// </summary>
        protected SPListItem GetItemById(SPWeb web, Guid listId, Guid itemId,string itemTitle)
        {
            SPListItem item = null;
            try
            {
                SPList itemList = web.Lists[listId];
                item = itemList.GetItemByUniqueId(itemId);
            }
            catch (Exception ex)
            {
                Log(string.Empty, itemTitle, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidItemScope, itemTitle));
                throw ex;
            }
            return item;

        }

        private SPUser GetUser(SPWeb web,string loginName)
        {
            SPUser user = null;
            try
            {
                user= PrincipalUtility.EnsureUser(web, loginName);
            }
            catch
            {
                
            }
            return user;
        }

        /// <summary>
        /// Resolves a login name to a principal, trying a site group of that name first and falling
        /// back to ensuring a user when the group lookup throws.
        /// </summary>
        private SPPrincipal GetPrincipleFromLoginName(SPWeb web, string loginName)
        {
            SPPrincipal principle = null;
            try
            {
                try
                {
                    principle = web.SiteGroups[loginName];
                }
                catch (Exception)
                {
                    principle = PrincipalUtility.EnsureUser(web, loginName);
                }
               
               
            }
            catch (SPException)
            {
                // An SPException from EnsureUser yields null, which callers treat as an unknown
                // account; other exception types propagate.
                return null;
            }
           
            return principle;
        }

        /// <summary>
        /// Copies the source user's SharePoint group memberships to each target principal, at most
        /// once per context. IsAlreadyCloneSharePointGroup is set after the first run, so later
        /// calls for other objects skip the work. A source that is itself a group returns at once.
        /// Every path that returns gives true.
        /// </summary>
        protected bool CopyGroup(CloneAccountPermissionContext cloneAccountPermissionContext,SPWeb web)
        {
            SPPrincipal principle = GetPrincipleFromLoginName(web, cloneAccountPermissionContext.FromPrincipal.LoginName);
            if (principle is SPGroup)
            {
                return true;
            }
            if (cloneAccountPermissionContext.IsCloneSharePointGroup && !cloneAccountPermissionContext.IsAlreadyCloneSharePointGroup)
            {
                // AllowUnsafeUpdates is saved, switched on for the group changes and restored
                // afterwards.
                bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                web.AllowUnsafeUpdates = true;
                // Entries are logged against the root web's title and URL, since site groups
                // belong to the whole site collection.
                SPWeb rootWeb = web.Site.RootWeb;
                SPUser user = null;
                if (principle != null)
                {
                    foreach (PrincipalProfile principal in cloneAccountPermissionContext.ToPrincipals)
                    {
                        SPPrincipal toPrincipal = GetPrincipleFromLoginName(web, principal.LoginName);
                        SPUser toUser = toPrincipal as SPUser;
                        if (toPrincipal != null)
                        {
                            // Only a user source has groups to copy. For each of its groups the
                            // target is first added through PrincipalUtility.AddUser, and the
                            // returned result type decides the next step.
                            if (principle is SPUser)
                            {
                                user = principle as SPUser;
                                foreach (SPGroup spGroup in user.Groups)
                                {
                                    PrincipalUtility.AddUserType addUserType;
                                    PrincipalUtility.AddUser(web, spGroup, toPrincipal.LoginName, out addUserType);
                                    // On Succeed the target user is also added to the group
                                    // directly; reaching the directory search limit aborts the
                                    // whole clone with an exception.
                                    if (addUserType == PrincipalUtility.AddUserType.Succeed)
                                    {
                                        spGroup.AddUser(toUser);
                                    }
                                    else if(addUserType==PrincipalUtility.AddUserType.ExceedADMaxSearchLimit)
                                    {
                                        throw new ApplicationException("");
                                    }
                                }
                            }
                            // A success entry is logged for each resolved target, even when the
                            // source belongs to no groups.
                            Log(toPrincipal.LoginName, rootWeb.Title, rootWeb.Url, OperationResultType.Success, string.Empty);
                        }
                        else
                        {
                            Log(principal.LoginName, rootWeb.Title, rootWeb.Url, OperationResultType.Fail,
                                string.Format(DomainResource.Log_InvalidUser, principal.LoginName));
                        }
                    }
                    // Changes are committed once, after all targets are processed.
                    web.Update();
                }
                else
                {
                    // An unresolvable source account is logged as a single Fail entry with no
                    // target account.
                    Log(string.Empty, rootWeb.Title, rootWeb.Url, OperationResultType.Fail,
                        string.Format(DomainResource.Log_InvalidUser,
                                      cloneAccountPermissionContext.FromPrincipal.LoginName));
                }
                web.AllowUnsafeUpdates = allowUnsafeUpdates;
                // Set even when the source could not be resolved, so later calls do not retry.
                cloneAccountPermissionContext.IsAlreadyCloneSharePointGroup = true;
            }
            return true;
        }

        /// <summary>
        /// Clones the source account's permissions on one securable object to each target. Group
        /// memberships are copied first through CopyGroup. The role assignment copy runs only when
        /// the object breaks inheritance, because an object that inherits takes its permissions
        /// from its parent.
        /// </summary>
        protected void CopyDirectlyPermission(CloneAccountPermissionContext cloneAccountPermissionContext,SPSecurableObject securableObject,SPWeb web)
        {
            CopyGroup(cloneAccountPermissionContext, web);
            if (securableObject.HasUniqueRoleAssignments)
            {
                bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                web.AllowUnsafeUpdates = true;
                SPPrincipal fromPrincipal = GetPrincipleFromLoginName(web, cloneAccountPermissionContext.FromPrincipal.LoginName);
                if (fromPrincipal != null)
                {
                    // SecurableObjectEntity performs the copy by login names, within the given
                    // web.
                    SecurableObjectEntity securableObjectEntity = new SecurableObjectEntity(web);
                    foreach (PrincipalProfile principal in cloneAccountPermissionContext.ToPrincipals)
                    {
                        // Each target is tried on its own: a failure is logged as Fail with the
                        // generic clone message, and the loop moves on to the next target.
                        try
                        {
                            SPPrincipal toPrincipal = GetPrincipleFromLoginName(web, principal.LoginName);
                            if (toPrincipal != null)
                            {
                                securableObjectEntity.CopyUserPermission(securableObject,
                                                                        cloneAccountPermissionContext.FromPrincipal.LoginName,
                                                                        principal.LoginName);
                                Log(toPrincipal.LoginName, Scope, Url, OperationResultType.Success, string.Empty);
                            }
                            else
                            {
                                Log(principal.LoginName, Scope, Url, OperationResultType.Fail,
                                    string.Format(DomainResource.Log_InvalidUser, principal.LoginName));
                            }
                        }
                        catch
                        {
                            Log(principal.LoginName, Scope, Url, OperationResultType.Fail, DomainResource.Log_ClonePermissionFail);
                        }
                    }
                }
                else
                {
                    Log(string.Empty, Scope, Url, OperationResultType.Fail,
                        string.Format(DomainResource.Log_InvalidUser,
                                      cloneAccountPermissionContext.FromPrincipal.LoginName));
                }
                // Restores the flag value saved before the copy.
                web.AllowUnsafeUpdates = allowUnsafeUpdates;
            }
        }

        #endregion

        /// <summary>
        /// Implemented by each concrete handler.
        /// </summary>
        public abstract string HandleRequest(CloneAccountPermissionContext  cloneAccountPermissionContext);

        /// <summary>
        /// Next handler in the chain, for a subclass to pass on a request it does not handle.
        /// </summary>
        public ICloneAccountPermissionHandler Successor { get; set;}
    }
}
