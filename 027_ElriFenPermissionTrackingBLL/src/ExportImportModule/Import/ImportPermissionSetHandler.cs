/*
 * Holds the shared logic of the chain of permission-import handlers. Subclasses choose a securable
 * object and pass it to ImportPermission. That method breaks inheritance if needed and, for a
 * Replace import, clears the existing assignments. It then adds each stored principal with the
 * stored permission levels it can still find in the target web. Every principal gets a log entry,
 * success or error, which is written only when OperationLogInfo was set. Site and web lookups log
 * an error and then rethrow it wrapped in a new exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    abstract class ImportPermissionSetHandler : IImportPermissionSetHandler
    {
        #region IImportPermissionSetHandler Members

        /// <summary>
        /// This is the next handler, used when this one does not accept the request.
        /// </summary>
        public IImportPermissionSetHandler Successor { get; set; }

        /// <summary>
        /// Subclasses set this from the request before importing. While it is null, Log writes
        /// nothing.
        /// </summary>
        protected OperationLogInfo OperationLogInfo { get; set; }

        public abstract string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext);

        #endregion

        /// <summary>
        /// Applies the stored ACLs to securableObject. The permission levels are looked up by id in
        /// web, and scope and url are used only in the log entries.
        /// </summary>
        protected void ImportPermission(
            ImportType importType,
            ScopePermissionPersistance scopePermissionPersistance,
            SPWeb web, SPSecurableObject securableObject,
            string scope, string url
            )
        {
            #region breake child role inheritance

            // The web's AllowUnsafeUpdates value is saved here and put back at the end, after
            // every role assignment change.
            bool oldAllowUnsafeUpdates = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;

            if (!securableObject.HasUniqueRoleAssignments)
            {
                // Passing true copies the parent's assignments, so a Merge import keeps the
                // inherited permissions and adds to them.
                securableObject.BreakRoleInheritance(true);
                // When the object is itself a web, that web also needs AllowUnsafeUpdates before
                // its assignments can be changed.
                SPWeb childWeb = securableObject as SPWeb;
                if (childWeb != null)
                {
                    childWeb.AllowUnsafeUpdates = true;
                }
            }

            #endregion

            #region ClearRoleAssignment

            // A Replace import removes every existing assignment, including the ones copied when
            // inheritance was broken just above.
            if (importType == ImportType.Replace)
            {
                ClearRoleAssignment(securableObject);
            }
            
            #endregion

            #region import permission

            foreach (var acl in scopePermissionPersistance.ACLs)
            {
                // A principal that cannot be resolved comes back as null, and the loop logs it as
                // a missing user or group.
                SPPrincipal principal = GetPrincipal(acl.UserToken, web);
                if (principal != null)
                {
                    SPRoleAssignment roleAssignment = new SPRoleAssignment(principal);

                    //import permission to web
                    string notFoundPermissionLevelName = string.Empty;
                    foreach (var permissionLevel in acl.PermissionLevels)
                    {
                        SPRoleDefinition roleDefinition = GetRoleDefinition(permissionLevel, web);
                        // Hidden permission levels are left out without any log entry. Only levels
                        // that cannot be found at all are reported.
                        if (roleDefinition != null && !roleDefinition.Hidden)
                        {
                            roleAssignment.RoleDefinitionBindings.Add(roleDefinition);
                        }
                        else if(roleDefinition == null)
                        {
                            // Missing level names are joined with a comma, for example "Design,
                            // Approve".
                            if (notFoundPermissionLevelName != string.Empty)
                                notFoundPermissionLevelName += ", ";
                            notFoundPermissionLevelName += permissionLevel.Name;
                        }
                    }

                    // A principal is logged as Succeeded even if each of its levels was hidden and
                    // none was added.
                    if(notFoundPermissionLevelName != string.Empty)
                    {
                        this.Log(
                            principal.LoginName,
                            scope,
                            url,
                            OperationResultType.Error,
                            string.Format(Resources.DomainResource.Log_PermissionLevelNotFound, notFoundPermissionLevelName));
                    }
                    else
                    {
                        this.Log(
                            principal.LoginName,
                            scope,
                            url,
                            OperationResultType.Succeeded,
                            String.Empty);
                    }

                	// An assignment with no bindings is not added, because it would grant nothing.
                	if(roleAssignment.RoleDefinitionBindings.Count > 0)
                	{
                        securableObject.RoleAssignments.Add(roleAssignment);
                	}
                }
                else
                {
                    MissUserOrGroupLog(scope, url, acl);
                }
            }
            #endregion

            web.AllowUnsafeUpdates = oldAllowUnsafeUpdates;
        }

        private void MissUserOrGroupLog(string scope, string url, ACLPersistance acl)
        {
            string message = string.Empty;
            // A GroupId of -1 marks a user token, and any other value marks a site group.
            if (acl.UserToken.GroupId != -1)
                message = string.Format(Resources.DomainResource.Log_InvalidGroup, acl.UserToken.LoginName);
            else
                message = string.Format(Resources.DomainResource.Log_InvalidUser, acl.UserToken.LoginName);
            this.Log(
                acl.UserToken.LoginName,
                scope,
                url,
                OperationResultType.Error,
                message);
        }

        protected void Log(string account, string scope, string url, OperationResultType resultType, string message)
        {
            // Logging is skipped entirely when no operation log was set.
            if (OperationLogInfo != null)
            {
                PermissionOperationLogDetailInfo logDetail = new PermissionOperationLogDetailInfo();
                logDetail.AccountName = account;
                logDetail.ScopeName = scope;
                logDetail.Url = url;
                logDetail.ResultType = resultType;
                logDetail.OperationLogInfo = this.OperationLogInfo;
                // The detail is attached to the log before its message is set. The message is
                // still in place before Save.
                OperationLogInfo.OperationLogDetailInfos.Add(logDetail);
                logDetail.Message = message;
                logDetail.Save();
            }
        }

        /// <summary>
        /// Opens the site in the given zone. On failure it logs an error with the site id as the
        /// scope, and rethrows wrapped in a new exception with the original error as its inner
        /// exception.
        /// </summary>
        protected SPSite GetSiteById(Guid siteId, SPUrlZone urlZone)
        {
            SPSite site = null;
            try
            {
                site = new SPSite(siteId, urlZone);
            }
            catch (Exception ex)
            {
                this.Log(
                    string.Empty,
                    siteId.ToString(),
                    string.Empty,
                    OperationResultType.Error,
                    string.Format(Resources.DomainResource.Log_InvalidSiteId, siteId));
                throw new Exception(
                    string.Format(Resources.DomainResource.Log_InvalidSiteId, siteId), 
                    ex);
            }
            return site;
        }

        /// <summary>
        /// Works the same way as GetSiteById, for a web. The scope is used only in the log entry.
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
                this.Log(
                   string.Empty,
                   scope,
                   string.Empty,
                   OperationResultType.Error,
                   string.Format(Resources.DomainResource.Log_InvalidWebId, webId));
                throw new Exception(
                    String.Format(Resources.DomainResource.Log_InvalidWebId, webId),
                    ex);
            }
            return web;
        }
        /// <summary>
        /// Use this overload when no scope name is known. The log entry then has an empty scope.
        /// </summary>
        protected SPWeb GetWebById(SPSite site, Guid webId)
        {
            return GetWebById(site, webId, string.Empty);
        }

        private void ClearRoleAssignment(SPSecurableObject securableObject)
        {
            // The members are copied into a list first, so the collection is not changed while it
            // is being enumerated.
            List<SPPrincipal> principal = securableObject.RoleAssignments.Cast<SPRoleAssignment>().Select(roleAssignment => roleAssignment.Member).ToList();

        	foreach(SPPrincipal principalItem in principal)
        	{
                securableObject.RoleAssignments.Remove(principalItem);
        	}
        }

        /// <summary>
        /// Any exception from the group lookup or from EnsureUser is swallowed, and the result is
        /// null.
        /// </summary>
        private SPPrincipal GetPrincipal(UserTokenPersistance userToken, SPWeb web)
        {
            SPPrincipal principal = null;
            try
            {
                if (userToken.GroupId != -1)
                {
                    principal = web.SiteGroups.GetByID(userToken.GroupId);
                }
                else
                {
                    principal = web.EnsureUser(userToken.LoginName);
                }
            }
            catch
            {
            }
            return principal;
        }

        private SPRoleDefinition GetRoleDefinition(PermissionLevelPersistance permissionLevel, SPWeb web)
        {
            SPRoleDefinition roleDefinition = null;
            try
            {
                // The level is matched by its stored id, not its name. Any lookup failure gives
                // null, which the caller reports as not found.
                roleDefinition = web.RoleDefinitions.GetById(permissionLevel.Id);
            }
            catch 
            {
            }
            return roleDefinition;
        }
    }
}
