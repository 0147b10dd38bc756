namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    using System;
    using System.Collections.Generic;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
    using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;
    using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
    using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

    /// <summary>
    /// Defines the GrantAccountPermissionHandler.
    /// </summary>
    internal abstract class GrantAccountPermissionHandler : IGrantAccountPermissionHandler
    {
        #region Fields

        /// <summary>
        /// Miss caches collect ids that could not be resolved. They are created lazily. The permission
        /// level cache is cleared before each row's levels are resolved, while the group cache is never
        /// cleared by this class and builds up over the life of the handler instance.
        /// </summary>
        private IDictionary<int, PermissionLevelInfo> missPermissionLevelInfos;

        private IDictionary<int, GroupProfile> missGroupProfiles;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the successor.
        /// </summary>
        /// <value>
        /// The successor.
        /// </value>
        public IGrantAccountPermissionHandler Successor { get; set; }

        /// <summary>
        /// Gets or sets the operation log.
        /// </summary>
        /// <value>
        /// The operation log.
        /// </value>
        protected OperationLogInfo OperationLog { get; set; }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        protected string Scope { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        protected string Url { get; set; }

        /// <summary>
        /// Gets the miss permission level infos.
        /// </summary>
        /// <value>
        /// The miss permission level infos.
        /// </value>
        protected IDictionary<int, PermissionLevelInfo> MissPermissionLevelInfos
        {
            get
            {
                if (this.missPermissionLevelInfos == null)
                {
                    this.missPermissionLevelInfos = new Dictionary<int, PermissionLevelInfo>();
                }

                return this.missPermissionLevelInfos;
            }
        }

        /// <summary>
        /// Gets the miss group profiles.
        /// </summary>
        /// <value>
        /// The miss group profiles.
        /// </value>
        protected IDictionary<int, GroupProfile> MissGroupProfiles
        {
            get
            {
                if (this.missGroupProfiles == null)
                {
                    this.missGroupProfiles = new Dictionary<int, GroupProfile>();
                }

                return this.missGroupProfiles;
            }
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="grantAccountPermissionContext">The GrantAccountPermissionContext instance.</param>
        /// <returns>
        /// A average permission level name.
        /// </returns>
        public abstract string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext);

        /// <summary>
        /// Gets the securable object.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="dataGridRow">The DataGridRow instance.</param>
        /// <returns>
        /// A SPSecurableObject.
        /// </returns>
        protected abstract SPSecurableObject GetSecurableObject(SPWeb web, DataGridRow dataGridRow);

        #endregion

        /// <summary>
        /// Gets the grant site groups.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="groupProfiles">The group profiles.</param>
        /// <returns>Returns a list of SPGroup that will be granted to.</returns>
        protected List<SPGroup> GetGrantSiteGroups(SPWeb web, List<GroupProfile> groupProfiles)
        {
            List<SPGroup> grantSpGroups = new List<SPGroup>();
            foreach (var groupProfile in groupProfiles)
            {
                SPGroup spGroup = null;
                try
                {
                    // A group id that cannot be found throws. It is recorded once in
                    // MissGroupProfiles and skipped, so the remaining groups are still granted.
                    spGroup = web.SiteGroups.GetByID(groupProfile.Id);
                }
                catch (Exception)
                {
                    if (!this.MissGroupProfiles.ContainsKey(groupProfile.Id))
                    {
                        this.MissGroupProfiles.Add(groupProfile.Id, groupProfile);
                    }

                    spGroup = null;
                }

                if (spGroup != null)
                {
                    grantSpGroups.Add(spGroup);
                }
            }

            return grantSpGroups;
        }

        /// <summary>
        /// Gets the grant site role definition.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="permissionLevelInfos">The permission level infos.</param>
        /// <returns>Returns a list of role definition that will be granted to.</returns>
        protected List<SPRoleDefinition> GetGrantSiteRoleDefinition(SPWeb web, List<PermissionLevelInfo> permissionLevelInfos)
        {
            List<SPRoleDefinition> grantRoleDefinitions = new List<SPRoleDefinition>();
            foreach (var permissionLevelInfo in permissionLevelInfos)
            {
                SPRoleDefinition spRoleDefinition = null;
                try
                {
                    // A missing permission level is recorded in MissPermissionLevelInfos and
                    // skipped in the same way.
                    spRoleDefinition = web.RoleDefinitions.GetById(permissionLevelInfo.Id);
                }
                catch (Exception)
                {
                    if (!this.MissPermissionLevelInfos.ContainsKey(permissionLevelInfo.Id))
                    {
                        this.MissPermissionLevelInfos.Add(permissionLevelInfo.Id, permissionLevelInfo);
                    }

                    spRoleDefinition = null;
                }

                if (spRoleDefinition != null)
                {
                    grantRoleDefinitions.Add(spRoleDefinition);
                }
            }

            return grantRoleDefinitions;
        }

        /// <summary>
        /// Grants the account to group.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="principalProfiles">The principal profiles.</param>
        /// <param name="groupProfiles">The group profiles.</param>
        protected void GrantAccountToGroup(SPWeb web, List<PrincipalProfile> principalProfiles, List<GroupProfile> groupProfiles)
        {
            SPWeb rootWeb = web.Site.RootWeb;
            string url = rootWeb.Url;
            string title = rootWeb.Title;

            List<SPGroup> spGroups = this.GetGrantSiteGroups(web, groupProfiles);

            foreach (var principalProfile in principalProfiles)
            {
                SPUser user = this.GetUser(web, principalProfile);

                if (user != null)
                {
                    foreach (SPGroup spGroup in spGroups)
                    {
                        PrincipalUtility.AddUserType addUserType;
                        // AddUser reports through addUserType whether the group still needs the
                        // user, and only Yes leads to an explicit SPGroup.AddUser.
                        PrincipalUtility.AddUser(web, spGroup, user.LoginName, out addUserType);
                        if (addUserType == PrincipalUtility.AddUserType.Yes)
                        {
                            spGroup.AddUser(user);
                        }
                    }

                    // Any missing group marks every user's entry as Fail, even though the user was
                    // added to the groups that were found. Example: with groups "A" and "B"
                    // missing, the message lists "A, B".
                    if (this.MissGroupProfiles.Count > 0)
                    {
                        string groupDisplayNameString = string.Empty;
                        foreach (var missGroupProfile in this.MissGroupProfiles.Values)
                        {
                            if (groupDisplayNameString != string.Empty)
                            {
                                groupDisplayNameString += ", ";
                            }

                            groupDisplayNameString += missGroupProfile.DisplayName;
                        }

                        this.Log(user.LoginName, title, url, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidGroup, groupDisplayNameString));
                    }
                    else
                    {
                        this.Log(user.LoginName, title, url, OperationResultType.Success, string.Empty);
                    }
                }
                else
                {
                    this.Log(principalProfile.LoginName, title, url, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidUser, principalProfile.LoginName));
                }
            }
        }

        /// <summary>
        /// Grants the role assigment.
        /// </summary>
        /// <param name="securableObject">A SPSecurableObject instance.</param>
        /// <param name="roleDefinitions">The role definitions.</param>
        /// <param name="principal">A SPPrincipal instance.</param>
        protected void GrantRoleAssigment(SPSecurableObject securableObject, IList<SPRoleDefinition> roleDefinitions, SPPrincipal principal)
        {
            // Hidden role definitions are skipped, so a principal whose only levels are hidden
            // still gets an assignment with no bindings.
            SPRoleAssignment roleAssigment = new SPRoleAssignment(principal);
            foreach (var spRoleDefinition in roleDefinitions)
            {
                if (!spRoleDefinition.Hidden)
                {
                    roleAssigment.RoleDefinitionBindings.Add(spRoleDefinition);
                }
            }

            securableObject.RoleAssignments.Add(roleAssigment);
        }

        /// <summary>
        /// Gets the principals.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="principalProfiles">The principal profiles.</param>
        /// <returns>Returns a list of SPPrincipal.</returns>
        protected IList<SPPrincipal> GetPrincipals(SPWeb web, List<PrincipalProfile> principalProfiles)
        {
            IList<SPPrincipal> principals = new List<SPPrincipal>();
            foreach (var principalProfile in principalProfiles)
            {
                try
                {
                    // The login is tried first as a site group name. If the indexer throws, it is
                    // ensured as a user instead, and failures are logged rather than thrown.
                    SPGroup spGroup = web.SiteGroups[principalProfile.LoginName];
                    principals.Add(spGroup);
                }
                catch 
                {
                    try
                    {
                        SPUser user = PrincipalUtility.EnsureUser(web, principalProfile.LoginName);
                        if (user != null)
                        {
                            principals.Add(user);
                        }
                        else
                        {
                            this.Log(principalProfile.LoginName, this.Scope, this.Url, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidUser, principalProfile.LoginName));
                        }
                    }
                    catch (Exception)
                    {
                        this.Log(principalProfile.LoginName, this.Scope, this.Url, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidUser, principalProfile.LoginName));
                    }
                }
            }

            return principals;
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="web">An instance of a SPWeb.</param>
        /// <param name="principalProfile">The principal profile.</param>
        /// <returns>Return a SPUser instance.</returns>
        protected SPUser GetUser(SPWeb web, PrincipalProfile principalProfile)
        {
            SPUser user = null;
            try
            {
                user = PrincipalUtility.EnsureUser(web, principalProfile.LoginName);
            }
            catch (Exception)
            {
            }

            return user;
        }

        #region Virtual Members

        /// <summary>
        /// Internals the grant permission.
        /// </summary>
        /// <param name="grantAccountPermissionContext">The GrantAccountPermissionContext instance.</param>
        /// <returns>A average permission level name.</returns>
        protected virtual string InternalGrantPermission(GrantAccountPermissionContext grantAccountPermissionContext)
        {
            DataGridRow dataGridRow = grantAccountPermissionContext.ItemRow as DataGridRow;
            string permissionLevelName = string.Empty;
            if (dataGridRow != null)
            {
                // AllowUnsafeUpdates is switched on for the writes and the earlier value is
                // restored afterwards. An early return or an exception skips the restore, but the
                // web is disposed by the using block.
                using (SPSite siteCollection = this.GetSiteById(new Guid(dataGridRow.SiteId), SPUrlZone.Default))
                {
                    using (SPWeb web = this.GetWebById(siteCollection, dataGridRow))
                    {
                        bool allowUnsafeUpdate = web.AllowUnsafeUpdates;
                        web.AllowUnsafeUpdates = true;

                        SPSecurableObject securableObject = this.GetSecurableObject(web, dataGridRow);
                        if (securableObject == null)
                        {
                            // Returning null rather than the empty string tells the caller that no
                            // securable object was found.
                            return null;
                        }

                        if (grantAccountPermissionContext.GrantAccountType == GrantType.GroupGrantType)
                        {
                            // Group membership is granted once per context, because groups are
                            // site-wide, while the chain may visit many rows.
                            if (!grantAccountPermissionContext.HasGrantUserToGroup)
                            {
                                this.GrantAccountToGroup(web, grantAccountPermissionContext.GrantPrincipals, grantAccountPermissionContext.GrantGroupProfiles);
                                grantAccountPermissionContext.HasGrantUserToGroup = true;
                            }
                        }
                        else if (grantAccountPermissionContext.GrantAccountType == GrantType.DirectlyGrantType)
                        {
                            this.MissPermissionLevelInfos.Clear();
                            List<SPRoleDefinition> roleDefinitions = this.GetGrantSiteRoleDefinition(web, grantAccountPermissionContext.GrantPermissionLevelInfo);
                            IList<SPPrincipal> principals = this.GetPrincipals(web, grantAccountPermissionContext.GrantPrincipals);
                            this.GrantPermissionDirectly(securableObject, principals, roleDefinitions);
                        }

                        web.AllowUnsafeUpdates = allowUnsafeUpdate;
                    }
                }
            }

            return permissionLevelName;
        }

        /// <summary>
        /// Grants the permission directly.
        /// </summary>
        /// <param name="securableObject">A SPSecurableObject instance.</param>
        /// <param name="principals">A list of SPPrincipal.</param>
        /// <param name="roleDefinitions">A list of SPRoleDefinition.</param>
        protected virtual void GrantPermissionDirectly(SPSecurableObject securableObject, IList<SPPrincipal> principals, List<SPRoleDefinition> roleDefinitions)
        {
            foreach (var spPrincipal in principals)
            {
                try
                {
                    // If any requested permission level is missing, no principal is granted
                    // anything and each one is logged as Fail.
                    if (this.MissPermissionLevelInfos.Count > 0)
                    {
                        string permissionLevelDisplayNameString = string.Empty;
                        foreach (var missPermissionLevelInfo in this.MissPermissionLevelInfos.Values)
                        {
                            if (permissionLevelDisplayNameString != string.Empty)
                            {
                                permissionLevelDisplayNameString += ", ";
                            }

                            permissionLevelDisplayNameString += missPermissionLevelInfo.DisplayName;
                        }

                        this.Log(spPrincipal.LoginName, this.Scope, this.Url, OperationResultType.Fail, string.Format(DomainResource.Log_PermissionLevelNotFound, permissionLevelDisplayNameString));
                    }
                    else
                    {
                        this.GrantRoleAssigment(securableObject, roleDefinitions, spPrincipal);
                        this.Log(spPrincipal.LoginName, this.Scope, this.Url, OperationResultType.Success, string.Empty);
                    }
                }
                catch (SPException ex)
                {
                    this.Log(spPrincipal.LoginName, this.Scope, this.Url, OperationResultType.Fail, ex.Message);
                }
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Logs the specified account name.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="scopeName">Name of the scope.</param>
        /// <param name="url">The URL.</param>
        /// <param name="resultType">Type of the result.</param>
        /// <param name="message">The message.</param>
        protected void Log(string accountName, string scopeName, string url, OperationResultType resultType, string message)
        {
            PermissionOperationLogDetailInfo operationLogDetailInfo = new PermissionOperationLogDetailInfo();
            operationLogDetailInfo.AccountName = accountName;
            operationLogDetailInfo.ScopeName = scopeName;
            operationLogDetailInfo.Url = url;
            operationLogDetailInfo.OperationLogInfo = this.OperationLog;
            operationLogDetailInfo.ResultType = resultType;
            operationLogDetailInfo.Message = message;
            // Each detail is added to the operation log and saved at once, so the OperationLog
            // property must be set before any Log call.
            this.OperationLog.OperationLogDetailInfos.Add(operationLogDetailInfo);
            operationLogDetailInfo.Save();
        }

        /// <summary>
        /// Gets the web by id.
        /// </summary>
        /// <param name="site">A SPSite instance.</param>
        /// <param name="dataGridRow">The DataGridRow instance.</param>
        /// <returns>A SPWeb instance.</returns>
        private SPWeb GetWebById(SPSite site, DataGridRow dataGridRow)
        {
            SPWeb web = null;
            Guid webId = new Guid(dataGridRow.WebId);
            string title = string.Empty;
            if (dataGridRow is WebRow)
            {
                title = ((WebRow)dataGridRow).Title;
            }

            try
            {
                web = site.OpenWeb(webId);
            }
            catch (Exception ex)
            {
                this.Log(string.Empty, title, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidWebId, webId));
                // The failure is logged before the exception is rethrown, so the log records the
                // bad web id even though the caller receives the error.
                throw new Exception(string.Format(DomainResource.Log_InvalidWebId, webId), ex);
            }

            return web;
        }

        /// <summary>
        /// Gets the site by id.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <returns>A SPSite instance.</returns>
        private SPSite GetSiteById(Guid siteId, SPUrlZone urlZone)
        {
            SPSite siteCollection = null;
            try
            {
                siteCollection = new SPSite(siteId, urlZone);
            }
            catch (Exception ex)
            {
                this.Log(string.Empty, string.Empty, string.Empty, OperationResultType.Fail, string.Format(DomainResource.Log_InvalidSiteId, siteId));
                throw ex;
            }

            return siteCollection;
        }

        /// <summary>
        /// Combins the URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="urlpart">The url part.</param>
        /// <returns>Returns a combined url.</returns>
        public string CombinUrl(string url, string urlpart)
        {
            return string.Format("{0}{1}{2}", url, (url.EndsWith("/") || urlpart.StartsWith("/")) ? "" : "/", urlpart);
        }

        #endregion
    }
}
