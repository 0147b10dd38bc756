/*
 * Answers scope-tree queries: builds node descriptions for a web and for the child webs and lists
 * beneath it, checks whether a web or list exists, and looks up scope titles and permission-page
 * links. Each public method wraps the login names or permission level id in objects from
 * AopProxyWrapper.GetProxy and hands them to the private GetNodeInfo or GetScopeChildNodeInfos.
 * Those helpers open the site and web by id and fill ScopeTreeNodeInfo records through
 * CreateWebNodeInfo and CreateListNodeInfo. Existence checks swallow errors and report false, and
 * titles and links default to an empty string.
 */
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.CurrentLoginUser;
using ElriFen.PermissionTracking.SystemInterface.AccontModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.SecurableObjectModule;
using ElriFen.PermissionTracking.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.BLL.CurrentLoginUserModule;
using ElriFen.PermissionTracking.BLL.AccontModule;
using ElriFen.PermissionTracking.BLL.PermissionLevelModule;
using ElriFen.PermissionTracking.BLL.Utility;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    public class ScopeManager : IScopeManager
    {
        #region GetNodeInfo

        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, SPUrlZone urlZone)
        {
            // With no user, account or permission level, the node gets neither CanTrack nor
            // CanCurrentUserManagePermissions assigned and keeps ScopeTreeNodeInfo's defaults.
            return GetNodeInfo(siteId, webId, null, null, null, urlZone);
        }

        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, string currentUserLoginName, string trackUserLoginName, bool isTrackUserGroup, SPUrlZone urlZone)
        {
            // The flag picks GroupAccount or UserAccount for the tracked name; the permission
            // level stays null, so only the account decides CanTrack.
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<ICurrentLoginUser>(new CurrentLoginUser(currentUserLoginName));
            IAccount account = null;
            if (isTrackUserGroup == true)
            {
                account = AopProxyWrapper.GetProxy<IAccount>(new GroupAccount(trackUserLoginName));
            }
            else
            {
                account = AopProxyWrapper.GetProxy<IAccount>(new UserAccount(trackUserLoginName));
            }
            return GetNodeInfo(siteId, webId, currentLoginUser, account, null, urlZone);
        }

        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, string currentUserLoginName, int permissionLevelId, SPUrlZone urlZone)
        {
            // Here the account stays null, so CanTrack comes from whether the permission level
            // applies to the web.
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<ICurrentLoginUser>(new CurrentLoginUser(currentUserLoginName));
            IPermissionLevel permissionLevel = AopProxyWrapper.GetProxy<IPermissionLevel>(new PermissionLevel(permissionLevelId));
            return GetNodeInfo(siteId, webId, currentLoginUser, null, permissionLevel, urlZone);
        }
        #endregion

        #region GetCheckScopeChildNodeInfos
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public IList<ScopeTreeNodeInfo> GetCheckScopeChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, SPUrlZone urlZone)
        {
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<ICurrentLoginUser>(new CurrentLoginUser(currentUserLoginName));
            // Passing neither account nor level means child nodes get no CanTrack value; only
            // visibility and manage rights for the current user are computed.
            return GetScopeChildNodeInfos(scopeTreeNodeInfo, currentLoginUser, null, null, urlZone, scopeTreeNodeInfoZone);
        }

        #endregion GetCheckScopeChildNodeInfos

        #region GetCheckAccountChildNodeInfos
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public IList<ScopeTreeNodeInfo> GetCheckAccountChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, string trackUserLoginName, bool isTrackUserGroup, SPUrlZone urlZone)
        {
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<ICurrentLoginUser>(new CurrentLoginUser(currentUserLoginName));
            IAccount account = null;
            if (isTrackUserGroup == true)
            {
                account = AopProxyWrapper.GetProxy<IAccount>(new GroupAccount(trackUserLoginName));
            }
            else
            {
                account = AopProxyWrapper.GetProxy<IAccount>(new UserAccount(trackUserLoginName));
            }
            // Same group-or-user choice as in GetNodeInfo; each child's CanTrack then comes from
            // the account's HasAssignmentPermission checks.
            return GetScopeChildNodeInfos(scopeTreeNodeInfo, currentLoginUser, account, null, urlZone, scopeTreeNodeInfoZone);
        }
        #endregion GetCheckAccountChildNodeInfos

        #region GetCheckPermissionLevelChildNodeInfos
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public IList<ScopeTreeNodeInfo> GetCheckPermissionLevelChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone, string currentUserLoginName, int permissionLevelId, SPUrlZone urlZone)
        {
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<ICurrentLoginUser>(new CurrentLoginUser(currentUserLoginName));
            IPermissionLevel permissionLevel = AopProxyWrapper.GetProxy<IPermissionLevel>(new PermissionLevel(permissionLevelId));
            return GetScopeChildNodeInfos(scopeTreeNodeInfo, currentLoginUser, null, permissionLevel, urlZone, scopeTreeNodeInfoZone);
        }
        #endregion

        #region IsScopeExists
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public bool IsScopeExists(ScopeCriteria scopeCriteria, SPUrlZone urlZone)
        {
            // Starts false, so a category other than List or Web, or a missing web or list,
            // reports false.
            bool isScopeExists = false;
            using (SPSite site = new SPSite(scopeCriteria.SiteId, urlZone))
            {
                if (scopeCriteria.NodeCategory == TreeNodeType.List)
                {
                    // Only the list test runs here; it opens the web itself and yields false if
                    // that fails.
                    isScopeExists = IsListExists(site, scopeCriteria.WebId, scopeCriteria.ListId);
                }
                else if (scopeCriteria.NodeCategory == TreeNodeType.Web)
                {
                    isScopeExists = IsWebExists(site, scopeCriteria.WebId);
                }
            }
            return isScopeExists;
        }
        #endregion

        #region GetScopeTitle
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public string GetScopeTitle(ScopeCriteria scopeCriteria, SPUrlZone urlZone)
        {
            string result = string.Empty;
            using (SPSite site = new SPSite(scopeCriteria.SiteId, urlZone))
            {
                if (scopeCriteria.NodeCategory == TreeNodeType.List)
                {
                    // Both checks must pass before GetListTitle, which indexes the list directly
                    // without its own guard.
                    if (IsWebExists(site, scopeCriteria.WebId) && IsListExists(site, scopeCriteria.WebId, scopeCriteria.ListId))
                    {
                        result = GetListTitle(site, scopeCriteria.WebId, scopeCriteria.ListId);
                    }
                }
                else if (scopeCriteria.NodeCategory == TreeNodeType.Web)
                {
                    if (IsWebExists(site, scopeCriteria.WebId))
                    {
                        // The title is WebScope.Path, not web.Title.
                        result = GetWebTitle(site, scopeCriteria.WebId);
                    }
                }
            }
            return result;
        }
        #endregion GetScopeTitle

        #region GetPermissionPageUrl
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public string GetPermissionPageUrl(ScopeCriteria scopeCriteria, SPUrlZone urlZone)
        {
            // Stays empty when the category is neither List nor Web, because no scope is created.
            string result = string.Empty;
            IScope scope = null;
            using (SPSite site = new SPSite(scopeCriteria.SiteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(scopeCriteria.WebId))
                {
                    if (scopeCriteria.NodeCategory == TreeNodeType.List)
                    {
                        // Unlike GetScopeTitle, no existence check comes before this list lookup.
                        scope = AopProxyWrapper.GetProxy<IScope>(new ListScope(web, web.Lists[scopeCriteria.ListId]));
                    }
                    else if (scopeCriteria.NodeCategory == TreeNodeType.Web)
                    {
                        scope = AopProxyWrapper.GetProxy<IScope>(new WebScope(web));
                    }
                }
            }
            if (scope != null)
            {
                result = scope.ParentPermissionPage;
            }
            return result;
        }
        #endregion GetPermissionPageUrl

        #region private Methods
        /// <summary>
        /// Collects the visible child webs, then, only for the AllIncludingLists zone, the web's
        /// non-hidden lists the current user may view. The work runs inside
        /// SecurityUtility.RunWithSystemAccountPrivileges, which supplies the site; childNodes is
        /// captured by the lambda and returned afterwards. currentLoginUser is used without a null
        /// check, and every public caller builds one.
        /// </summary>
        private IList<ScopeTreeNodeInfo> GetScopeChildNodeInfos(ScopeTreeNodeInfo scopeTreeNodeInfo, ICurrentLoginUser currentLoginUser, IAccount trackAccount, IPermissionLevel permissionLevel, SPUrlZone urlZone, ScopeTreeNodeInfoZone scopeTreeNodeInfoZone)
        {
            List<ScopeTreeNodeInfo> childNodes = new List<ScopeTreeNodeInfo>();
            SecurityUtility.RunWithSystemAccountPrivileges(
                scopeTreeNodeInfo.SiteId,
                urlZone,
                site =>
                {
                    // Only the direct subwebs and lists of this web are listed; deeper levels are
                    // not.
                    using (SPWeb web = site.OpenWeb(scopeTreeNodeInfo.WebId))
                    {
                        foreach (SPWeb childWeb in web.Webs)
                        {
                            // Each SPWeb from Webs is disposed right after its node is built; the
                            // node keeps only ids and values read from it.
                            using (childWeb)
                            {
                                if (currentLoginUser.DoesCurrentUserHasPermissionsToViewWeb(childWeb))
                                {
                                    ScopeTreeNodeInfo childNode = CreateWebNodeInfo(site.ID, childWeb, currentLoginUser, trackAccount, permissionLevel);
                                    childNodes.Add(childNode);
                                }
                            }
                        }
                        // Lists are added after the webs, so all web nodes come before list nodes
                        // in the result.
                        if (scopeTreeNodeInfoZone == ScopeTreeNodeInfoZone.AllIncludingLists)
                        {
                            foreach (SPList list in web.Lists)
                            {
                                if (list.Hidden == false)
                                {
                                    if (currentLoginUser.DoesCurrentUserHasPermissionsToViewList(web, list.ID))
                                    {
                                        ScopeTreeNodeInfo childNode = CreateListNodeInfo(site.ID, web, list, currentLoginUser, trackAccount, permissionLevel);
                                        childNodes.Add(childNode);
                                    }
                                }
                            }
                        }
                    }
                });
            return childNodes;
        }

        /// <summary>
        /// Unlike GetScopeChildNodeInfos, it opens the site with new SPSite rather than through
        /// SecurityUtility and applies no view-permission filter.
        /// </summary>
        private ScopeTreeNodeInfo GetNodeInfo(Guid siteId, Guid webId, ICurrentLoginUser currentLoginUser, IAccount trackAccount, IPermissionLevel permissionLevel, SPUrlZone urlZone)
        {
            ScopeTreeNodeInfo result = null;
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    result = CreateWebNodeInfo(siteId, web, currentLoginUser, trackAccount, permissionLevel);
                }
            }
            return result;
        }

        /// <summary>
        /// Any exception is swallowed and the node is returned as filled so far. For example, if
        /// HasAssignmentPermissionOnWeb throws, NodeCategory, SiteId, WebId and ScopeImageUrl are
        /// set, but DisplayName and HasUniquePermission are not.
        /// </summary>
        private ScopeTreeNodeInfo CreateWebNodeInfo(Guid siteId, SPWeb web, ICurrentLoginUser currentLoginUser, IAccount trackAccount, IPermissionLevel permissionLevel)
        {
            ScopeTreeNodeInfo childNode = new ScopeTreeNodeInfo();
            try
            {
                childNode.NodeCategory = ScopeTreeNodeCategory.Web;
                childNode.SiteId = siteId;
                childNode.WebId = web.ID;
                childNode.ScopeImageUrl = string.Empty;
                // A tracked account takes precedence; the permission level is used only when no
                // account was given, and with neither, CanTrack is not assigned.
                if (trackAccount != null)
                {
                    childNode.CanTrack = trackAccount.HasAssignmentPermissionOnWeb(web);
                }
                else if (permissionLevel != null)
                {
                    childNode.CanTrack = permissionLevel.IsPermissionLevelOnWeb(web);
                }
                if (currentLoginUser != null)
                {
                    childNode.CanCurrentUserManagePermissions = currentLoginUser.DoesCurrentUserHasEnumeratePermissionsOnWeb(web);
                }
                childNode.DisplayName = web.Title;
                childNode.HasUniquePermission = web.HasUniqueRoleAssignments;
            }
            catch
            { }
            return childNode;
        }

        /// <summary>
        /// Same swallow-and-return behaviour as CreateWebNodeInfo; here DisplayName and ListId are
        /// set before the permission checks, and the image comes from the list.
        /// </summary>
        private ScopeTreeNodeInfo CreateListNodeInfo(Guid siteId, SPWeb web, SPList list, ICurrentLoginUser currentLoginUser, IAccount trackAccount, IPermissionLevel permissionLevel)
        {
            ScopeTreeNodeInfo childNode = new ScopeTreeNodeInfo();
            try
            {
                childNode.NodeCategory = ScopeTreeNodeCategory.List;
                childNode.SiteId = siteId;
                childNode.WebId = web.ID;
                childNode.DisplayName = list.Title;
                childNode.ListId = list.ID;
                childNode.ScopeImageUrl = list.ImageUrl;
                if (trackAccount != null)
                {
                    childNode.CanTrack = trackAccount.HasAssignmentPermissionOnList(web, list.ID);
                }
                else if (permissionLevel != null)
                {
                    childNode.CanTrack = permissionLevel.IsPermissionLevelOnList(web, list.ID);
                }
                if (currentLoginUser != null)
                {
                    childNode.CanCurrentUserManagePermissions = currentLoginUser.DoesCurrentUserHasEnumeratePermissionsOnList(web, list.ID);
                }
                childNode.HasUniquePermission = list.HasUniqueRoleAssignments;
            }
            catch
            { }
            return childNode;
        }

        /// <summary>
        /// Any exception while opening the web becomes false; the opened web is disposed at once.
        /// </summary>
        private bool IsWebExists(SPSite site, Guid webId)
        {
            bool isWebExists = false;
            try
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    if (web != null)
                    { isWebExists = true; }
                }
            }
            catch
            { }
            return isWebExists;
        }

        /// <summary>
        /// Searches the given web, then its subwebs depth-first, and stops at the first web that
        /// holds the list, so a list anywhere below webId counts as existing.
        /// </summary>
        private bool IsListExists(SPSite site, Guid webId, Guid listId)
        {
            bool isListExists = false;
            try
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    SPList list = null;
                    // The indexer throws for an unknown id; this catch turns that into null, so
                    // the search moves on to subwebs.
                    try
                    {
                        list = web.Lists[listId];
                    }
                    catch { }
                    if (list != null)
                    {
                        isListExists = true;
                    }
                    else
                    {
                        // Subwebs from this Webs enumeration are disposed after use; each recursive
                        // call opens its own copy by id.
                        foreach (SPWeb childWeb in web.Webs)
                        {
                            using (childWeb)
                            {
                                isListExists = IsListExists(site, childWeb.ID, listId);
                                if (isListExists)
                                { break; }
                            }
                        }
                    }
                }
            }
            catch
            { }
            return isListExists;
        }

        private string GetWebTitle(SPSite site, Guid webId)
        {
            string result = string.Empty;
            using (SPWeb web = site.OpenWeb(webId))
            {
                WebScope webScope = new WebScope(web);
                result = webScope.Path;
            }
            return result;
        }

        private string GetListTitle(SPSite site, Guid webId, Guid listId)
        {
            string result = string.Empty;
            using (SPWeb web = site.OpenWeb(webId))
            {
                SPList list = web.Lists[listId];
                ListScope listScope = new ListScope(web, list);
                // Joins the scope path and list title with one backslash: a path of Site\Sub and a
                // title of Tasks give Site\Sub\Tasks.
                result = string.Format("{0}\\{1}", listScope.Path, list.Title);
            }
            return result;
        }
        #endregion
    }
}
