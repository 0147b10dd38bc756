/*
 * Manages SharePoint group membership and site-collection users for a caller identified by SID,
 * and records each action as a persisted operation log. Every changing public method follows the
 * same path: it resolves the caller's name, saves a main OperationLogInfo through InitLogInfo,
 * opens the site and web, handles each member separately, and writes one
 * PermissionOperationLogDetailInfo per outcome through CreateLogDetail, so one failing member
 * never stops the rest. These methods return the main log's Id as a string, and the outcomes are
 * read from its details. The Validate methods instead return "0" followed by "|"-joined messages.
 * CopyUsers and MoveUsers run their work through ExecuteOnWeb, which opens and disposes the target
 * site and web, while GetWebInfos builds a recursive tree of a site's webs.
 */
namespace ElriFen.PermissionTracking.BLL.GroupModule
{
    #region using

    using System;
    using System.Collections.Generic;
    using Microsoft.SharePoint;
    using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
    using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
    using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.GroupModule;
    using ElriFen.SharePoint.Aop.WrapAttribute;
    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;

    #endregion

    /// <summary>
    /// IGroupMemberManager接口实现。
    /// </summary>
    public class GroupMemberManager : IGroupMemberManager
    {
        /// <summary>
        /// Builds the web tree starting from the web returned by the parameterless OpenWeb. The
        /// private overload takes ownership of that web and disposes it in its own using block, so
        /// it is not wrapped in a using here.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public SystemInterface.TreeModule.TreeNode GetWebInfos(System.Guid siteId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                return GetWebInfos(site.OpenWeb());
            }
        }

        /// <summary>
        /// 获取Web关联的用户组集合。
        /// </summary>
        /// <returns>用户组ID和名称的集合。</returns>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public IList<GroupProfile> GetWebGroups(System.Guid siteId, System.Guid webId)
        {
            // The result list stays empty when the web has no associated groups.
            IList<GroupProfile> groups = new List<GroupProfile>();

            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    // The HashSet makes the result distinct by group ID, and the first occurrence
                    // wins: IDs 3, 5, 3 in AssociatedGroups yield two profiles, 3 then 5, in that
                    // order.
                    HashSet<int> ids = new HashSet<int>();
                    foreach (SPGroup group in web.AssociatedGroups)
                    {
                        if (!ids.Contains(group.ID))
                        {
                            groups.Add(new GroupProfile(group.ID, group.Name));
                            ids.Add(group.ID);
                        }
                    }
                }
            }

            return groups;
        }

        /// <summary>
        ///  给用户组中添加用户.
        /// </summary>
        /// <param name="siteID">网站集ID.</param>
        /// <param name="webID">用户组所在的Web.</param>
        /// <param name="groupName">用户组名.</param>
        /// <param name="members">用户组成员.</param>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string AddUsersToSharePointGroup(System.Guid siteID, System.Guid webID, string groupName, List<string> members, string sid)
        {
            // The acting account's name is resolved first because it is stored on the main log.
            // This call sits outside every try block, so a failing lookup ends the method before
            // any log is written.
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;
            // The main log is saved here with the group name, so its Id exists before any detail
            // is attached and can be returned even when every later step fails.
            OperationLogInfo mainLogInfo = InitLogInfo(DomainResource.SharePointGroup_Create_Log_ActionName_AddUsers, OperationLogType.SharePointGroup_Manage_Group_Member_Add, DateTime.UtcNow, actionUserAccount, groupName);

            // The two nested catches tell apart where opening failed. This outer one handles the
            // SPSite constructor and reports siteID. The inner one handles OpenWeb and anything
            // else that escapes the per-member handling, and reports webID.
            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb web = site.OpenWeb(webID))
                        {
                            // Groups and users are read through the nearest ancestor web with
                            // unique permissions, or through the web itself when it has unique
                            // permissions, and users are ensured on that same web.
                            SPWeb rootWeb = web.FirstUniqueAncestorWeb;
                            // Lets SharePoint accept the group changes made through rootWeb
                            // without a validated form post.
                            rootWeb.AllowUnsafeUpdates = true;
                            SPGroup group = null;
                            SPUser spUser = null;
                            try
                            {
                                // The name indexer throws when no group has this name. The catch
                                // records one NoGroup detail and leaves group null, which skips
                                // the whole member loop.
                                group = rootWeb.SiteGroups[groupName];
                            }
                            catch
                            {
                                CreateLogDetail(mainLogInfo, string.Empty, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName));
                            }
                            if (group != null)
                            {
                                for (int i = 0; i < members.Count; i++)
                                {
                                    try
                                    {
                                        // Each member is handled in its own try, so one bad
                                        // account logs an Error detail and the loop moves on to
                                        // the next.
                                        spUser = PrincipalUtility.EnsureUser(rootWeb, members[i]);
                                        PrincipalUtility.AddUserType addUserType;
                                        // AddUser returns a group object that replaces group for
                                        // this member and all later ones. A Success outcome adds
                                        // spUser here, and an Error outcome throws into the catch
                                        // below. Any other outcome adds nothing here yet still
                                        // reaches the Success detail.
                                        group = PrincipalUtility.AddUser(rootWeb, group, members[i], out addUserType);
                                        if (addUserType == PrincipalUtility.AddUserType.Success)
                                        {
                                            group.AddUser(spUser);
                                        }
                                        else if (PrincipalUtility.AddUserType.Error == addUserType)
                                        {
                                            throw new System.Exception();
                                        }

                                        // Successes are logged with the resolved login name, while
                                        // failures below are logged with the raw input string.
                                        CreateLogDetail(mainLogInfo, spUser.LoginName, web.Title, web.Url, OperationResultType.Success, string.Empty);
                                    }
                                    catch
                                    {
                                        CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, members[i]));
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Reached when OpenWeb(webID) fails or an exception escapes the inner
                        // handling. It is logged with empty account, scope and URL.
                        CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                    }
                }
            }
            catch
            {
                CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
            }

            // The main log's Id is returned in every case where the log was created, whether or
            // not any member succeeded.
            return mainLogInfo.Id.ToString();
        }

        /// <summary>
        /// 删除用户组成员前进行验证
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="webID"></param>
        /// <param name="groupName"></param>
        /// <param name="members"></param>
        /// <returns></returns>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string ValidateWhenRemoveUsersFormSharePointGroup(System.Guid siteID, System.Guid webID, string groupName, List<string> members)
        {
            // Result format: "0" alone means every check passed. Each failure appends "|" plus a
            // message, so an owner found in members gives "0|" followed by the not-allowed text.
            string result = "0";
            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    for (int i = 0; i < members.Count; i++)
                    {
                        // The site owner is compared exactly, while the system account is compared
                        // case-insensitively after trimming, so " SharePoint\System " also
                        // matches. The first hit ends the scan, so this loop adds at most one
                        // message.
                        if (site.Owner.LoginName == members[i] || members[i].ToLower().Trim() == "sharepoint\\system")
                        {
                            result = result + "|" + DomainResource.SiteCollection_DeleteUser_LogDetail_NoAllowed;
                            break;
                        }
                    }
                    // The web and group checks run only when no protected account was found.
                    if (result == "0")
                    {
                        try
                        {
                            using (SPWeb web = site.OpenWeb(webID))
                            {
                                SPWeb rootWeb = web.FirstUniqueAncestorWeb;

                                try
                                {
                                    // This only checks that the group exists. The indexer throws
                                    // on an unknown name, and the value itself is not used.
                                    SPGroup group = rootWeb.SiteGroups[groupName];
                                }
                                catch
                                {
                                    result = result + "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName);
                                }
                            }
                        }
                        catch
                        {
                            result = result + "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString());
                        }
                    }
                }
            }
            catch
            {
                result = result + "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString());
            }
            return result;
        }
        /// <summary>
        ///  从用户组中删除用户.
        /// </summary>
        /// <param name="siteID">网站集ID.</param>
        /// <param name="webID">用户组所在的Web.</param>
        /// <param name="groupName">用户组名.</param>
        /// <param name="members">要删除的组成员.</param>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string DeleteUsersFromSharePointGroup(System.Guid siteID, System.Guid webID, string groupName, List<string> members, string sid)
        {
            // As in AddUsersToSharePointGroup, the caller lookup and the saved main log come
            // before any try, and the log Id is what the method returns.
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;

            OperationLogInfo mainLogInfo = InitLogInfo(DomainResource.SharePointGroupMember_Remove_ActionName, OperationLogType.SharePointGroup_Manage_Group_Member_Remove, DateTime.UtcNow, actionUserAccount, groupName);

            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb web = site.OpenWeb(webID))
                        {
                            SPWeb rootWeb = web.FirstUniqueAncestorWeb;
                            rootWeb.AllowUnsafeUpdates = true;
                            SPGroup group = null;
                            SPUser spUser = null;
                            try
                            {
                                // An unknown group name produces one NoGroup detail, leaves group
                                // null, and no member is processed.
                                group = rootWeb.SiteGroups[groupName];
                            }
                            catch
                            {
                                CreateLogDetail(mainLogInfo, string.Empty, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName));
                            }
                            if (group != null)
                            {
                                for (int i = 0; i < members.Count; i++)
                                {
                                    try
                                    {
                                        // A null user is logged as NoUserOrGroup and skipped. An
                                        // exception from EnsureUser or RemoveUser lands in the
                                        // catch below with the same message.
                                        spUser = PrincipalUtility.EnsureUser(rootWeb, members[i]);

                                        if (spUser == null)
                                        {
                                            CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, members[i]));
                                            continue;
                                        }
                                        group.RemoveUser(spUser);
                                        // As when adding, successes carry the resolved login name
                                        // and failures carry the raw input.
                                        CreateLogDetail(mainLogInfo, spUser.LoginName, web.Title, web.Url, OperationResultType.Success, string.Empty);
                                    }
                                    catch
                                    {
                                        CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, members[i]));
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                    }
                }
            }
            catch
            {
                CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
            }

            return mainLogInfo.Id.ToString();
        }
        /// <summary>
        /// 删除网站用户前进行验证
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="webID"></param>
        /// <param name="members"></param>
        /// <returns></returns>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string ValidateWhenDeleteUsersFromSiteCollection(System.Guid siteID, System.Guid webID, List<string> members)
        {
            // Same "0" plus "|"-messages format as ValidateWhenRemoveUsersFormSharePointGroup, but
            // only the protected-account check is made. A SPSite constructor failure appends the
            // NoSite message.
            string result = "0";
            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    for (int i = 0; i < members.Count; i++)
                    {
                        // Same rule as elsewhere: exact match on the owner login, trimmed
                        // case-insensitive match on the system account, and the scan stops at the
                        // first hit.
                        if (site.Owner.LoginName == members[i] || members[i].ToLower().Trim() == "sharepoint\\system")
                        {
                            result = result + "|" + DomainResource.SiteCollection_DeleteUser_LogDetail_NoAllowed;
                            break;
                        }
                    }
                }
            }
            catch
            {
                result = result + "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString());
            }
            return result;
        }

        /// <summary>
        /// 删除网站用户
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="webID"></param>
        /// <param name="members"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string DeleteUsersFromSiteCollection(System.Guid siteID, System.Guid webID, List<string> members, string sid)
        {
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;
            // The main log is saved with an empty group name because this action targets
            // site-collection users, not one group.
            OperationLogInfo mainLogInfo = InitLogInfo(DomainResource.SiteCollection_DeleteUser_ActionName, OperationLogType.SiteCollection_DeleteUser, DateTime.UtcNow, actionUserAccount, string.Empty);

            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb web = site.OpenWeb(webID))
                        {
                            SPWeb rootWeb = web.FirstUniqueAncestorWeb;
                            // Lets the user removals made through rootWeb be accepted without a
                            // validated form post.
                            rootWeb.AllowUnsafeUpdates = true;
                            for (int i = 0; i < members.Count; i++)
                            {
                                // The protected-account rule from
                                // ValidateWhenDeleteUsersFromSiteCollection is applied per member
                                // here. Matches are logged as Error and skipped, and the other
                                // members are still processed.
                                if (site.Owner.LoginName == members[i] || members[i].ToLower().Trim() == "sharepoint\\system")
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoAllowed, members[i]));
                                    continue;
                                }

                                SPUser spUser;
                                try
                                {
                                    // EnsureUser throwing and EnsureUser returning null are both
                                    // reported as NoUser, so only a resolved user reaches removal.
                                    spUser = PrincipalUtility.EnsureUser(rootWeb, members[i]);
                                }
                                catch
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoUser, members[i]));
                                    continue;
                                }

                                if (spUser == null)
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoUser, members[i]));
                                    continue;
                                }
                                try
                                {
                                    // Removal uses the raw login string from members rather than
                                    // spUser, and takes the entry out of the site collection's
                                    // user list. A failure is logged as NoUser.
                                    rootWeb.SiteUsers.Remove(members[i]);
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Success, string.Empty);
                                }
                                catch
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoUser, members[i]));
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Reached when OpenWeb(webID) fails or an exception escapes the member
                        // loop. It is logged with empty account, scope and URL.
                        CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                    }
                }
            }
            catch
            {
                CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
            }
            return mainLogInfo.Id.ToString();
        }

        /// <summary>
        /// 删除用户组织
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="webID"></param>
        /// <param name="members"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string DeleteDomainGroupsFromSiteCollection(System.Guid siteID, System.Guid webID, List<string> members, string sid)
        {
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;
            // The main log is saved with an empty group name, as for user deletion.
            OperationLogInfo mainLogInfo = InitLogInfo(DomainResource.SiteCollection_DeleteDomainGroups_ActionName, OperationLogType.SiteCollection_DeleteDomainGroups, DateTime.UtcNow, actionUserAccount, string.Empty);
            try
            {
                using (SPSite site = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb web = site.OpenWeb(webID))
                        {
                            SPWeb rootWeb = web.FirstUniqueAncestorWeb;
                            rootWeb.AllowUnsafeUpdates = true;
                            for (int i = 0; i < members.Count; i++)
                            {
                                try
                                {
                                    // Existence check only: the SiteUsers indexer throws when no
                                    // entry has this login name, which is logged as NoDomainGroup
                                    // and skipped. Unlike DeleteUsersFromSiteCollection, there is
                                    // no protected-account check and no EnsureUser call.
                                    SPUser spUser = rootWeb.SiteUsers[members[i]];
                                }
                                catch
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoDomainGroup, members[i]));
                                    continue;
                                }

                                try
                                {
                                    // Removes the entry from the site collection. A failure here
                                    // is logged with the same NoDomainGroup message.
                                    rootWeb.SiteUsers.Remove(members[i]);
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Success, string.Empty);
                                }
                                catch
                                {
                                    CreateLogDetail(mainLogInfo, members[i], web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.SiteCollection_DeleteUser_LogDetail_NoDomainGroup, members[i]));
                                }
                            }
                        }
                    }
                    catch
                    {
                        CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                    }
                }
            }
            catch
            {
                CreateLogDetail(mainLogInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
            }
            return mainLogInfo.Id.ToString();
        }

        /// <summary>
        /// 取网站Web树节点(ID,名称,类型,子Web)
        /// </summary>
        /// <param name="web">网站</param>
        /// <returns>网站树节点 </returns>
        private SystemInterface.TreeModule.TreeNode GetWebInfos(SPWeb web)
        {
            // Recursively builds the node for web and its descendants. The using block disposes
            // web when done, so this method owns the web it is given, and each child from web.Webs
            // is disposed by its own recursive call. children is created only when a subweb
            // exists, so leaves keep children null: a root with subwebs A and B, where A has A1,
            // gives root.children = [A, B], A.children = [A1] and B.children = null.
            SystemInterface.TreeModule.TreeNode returnTreeNode = null;

            using (web)
            {
                returnTreeNode = InternalGetWebInfos(web);
                var webs = web.Webs;
                if (webs != null)
                {
                    foreach (SPWeb webInWebs in webs)
                    {
                        if (returnTreeNode.children == null)
                        {
                            returnTreeNode.children = new List<SystemInterface.TreeModule.TreeNode>();
                        }

                        returnTreeNode.children.Add(GetWebInfos(webInWebs));
                    }
                }

            }

            return returnTreeNode;
        }

        /// <summary>
        /// 取网站Web树节点(ID,名称,类型)
        /// </summary>
        /// <param name="web">网站</param>
        /// <returns>网站树节点 </returns>
        private SystemInterface.TreeModule.TreeNode InternalGetWebInfos(SPWeb web)
        {
            // id and webId both hold the web's ID, and siteId and urlZone come from the owning
            // SPSite.
            return new SystemInterface.TreeModule.TreeNode
            {
                id = web.ID.ToString(),
                label = web.Title,
                type = TreeNodeType.Web.ToString(),
                webId = web.ID.ToString(),
                siteId = web.Site.ID.ToString(),
                urlZone = web.Site.Zone.ToString()
            };
        }

        /// <summary>
        /// 初始化日志主项
        /// </summary>
        private OperationLogInfo InitLogInfo(string actionName, OperationLogType logType, DateTime StartDate, string operatorDesc, string groupOperationGroupName)
        {
            // Creates and immediately saves the main log, so it has an Id that details can
            // reference and methods can return. Created is taken from DateTime.UtcNow at save
            // time.
            OperationLogInfo mainLogInfo = new OperationLogInfo();
            mainLogInfo.ActionName = actionName;
            mainLogInfo.OperationLogType = logType;
            mainLogInfo.Created = DateTime.UtcNow;
            mainLogInfo.Operator = operatorDesc;
            mainLogInfo.GroupOperationGroupName = groupOperationGroupName;
            mainLogInfo.Save();
            return mainLogInfo;
        }

        /// <summary>
        /// 初始化日志主项
        /// </summary>
        private OperationLogInfo InitLogInfo(string actionName, OperationLogType logType, string operatorDesc, string groupOperationGroupName, string targetGroup)
        {
            // This variant also records the target groups. CopyUsers and MoveUsers pass the source
            // group's display name and the comma-joined target names from GroupsToString.
            OperationLogInfo mainLogInfo = new OperationLogInfo()
            {
                ActionName = actionName,
                OperationLogType = logType,
                Created = DateTime.UtcNow,
                Operator = operatorDesc,
                GroupOperationGroupName = groupOperationGroupName,
                TargetGroup = targetGroup
            };
            mainLogInfo.Save();
            return mainLogInfo;
        }

        /// <summary>
        /// 初始化日志主项
        /// </summary>
        private OperationLogInfo InitLogInfo(string actionName, OperationLogType logType, DateTime StartDate, string operatorDesc)
        {
            // Delegates to the five-argument overload with an empty group name.
            return InitLogInfo(actionName, logType, StartDate, operatorDesc, string.Empty);
        }

        /// <summary>
        /// 创建日志详细
        /// </summary>
        private void CreateLogDetail(OperationLogInfo mainLogInfo, string accountName, string scopeName, string url, OperationResultType resultType, string message)
        {
            // Each detail is linked to the main log, added to its in-memory collection (created on
            // first use) and saved on its own. Results already logged therefore stay saved even if
            // a later step fails.
            PermissionOperationLogDetailInfo logDetail = new PermissionOperationLogDetailInfo();
            logDetail.AccountName = accountName;
            logDetail.ScopeName = scopeName;
            logDetail.Url = url;
            logDetail.OperationLogInfo = mainLogInfo;
            logDetail.ResultType = resultType;
            logDetail.Message = message;
            if (mainLogInfo.OperationLogDetailInfos == null)
            {
                mainLogInfo.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
            }
            mainLogInfo.OperationLogDetailInfos.Add(logDetail);
            logDetail.Save();
        }

        private string ConnectString(IEnumerable<string> missGroups)
        {
            // Joins names with commas and no spaces, so ["G1", "G2"] gives "G1,G2", and an empty
            // sequence returns null. A leading empty name is dropped, because the next name
            // replaces the still-empty result.
            string result = null;

            foreach (string group in missGroups)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ","+group;
                }
                else
                {
                    result = group;
                }
            }
            return result;
        }

        private string GroupsToString(IEnumerable<GroupProfile> groupProfiles)
        {
            // Joins DisplayName values the same way as ConnectString: profiles "A" and "B" give
            // "A,B", and no profiles give null.
            string result = null;
            foreach (GroupProfile profile in groupProfiles)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += "," + profile.DisplayName;
                } 
                else
                {
                    result = profile.DisplayName;
                }
            }
            return result;
        }
        /// <summary>
        /// Work that runs with an opened site and web. Both are owned and disposed by ExecuteOnWeb,
        /// so the delegate does not dispose them.
        /// </summary>
        private delegate void RunOnWeb(SPSite site, SPWeb web);
        private void ExecuteOnWeb(RunOnWeb runOnWeb, Guid siteId, Guid webId, OperationLogInfo logInfo)
        {
            // Opens siteId and webId, runs the delegate, and disposes both in finally blocks even
            // when an exception occurs. Any exception from OpenWeb or from the delegate is logged
            // as InvalidWebId. Only a failure of the SPSite constructor, or of that inner logging,
            // reaches the outer catch and is logged as InvalidSiteId.
            SPSite mySite = null;
            try
            {
                mySite = new SPSite(siteId);
                SPWeb myWeb = null;
                try
                {
                    myWeb = mySite.OpenWeb(webId);
                    runOnWeb(mySite, myWeb);
                }
                catch (System.Exception)
                {
                    CreateLogDetail(logInfo,string.Empty,string.Empty,string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidWebId, webId));
                }
                finally
                {
                    if (myWeb != null)
                    {
                        myWeb.Dispose();
                    }
                }
            }
            catch (System.Exception)
            {
                CreateLogDetail(logInfo, string.Empty, string.Empty, string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidSiteId, siteId));
            }
            finally
            {
                if (mySite != null)
                {
                    mySite.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies members into each target group on the target web. The source group is only looked
        /// up to confirm it exists, and nothing in it is read or changed. The source web is opened
        /// from the site collection opened for targetSiteId, since that is the site the delegate
        /// receives.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string CopyUsers(System.Guid targetSiteId, System.Guid targetWebId, IList<GroupProfile> groups, IList<string> members, System.Guid sourceWebId, GroupProfile sourceGroup, string sid)
        {
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;
            var copyLogInfo  = InitLogInfo(DomainResource.SharePointGroup_Copy_Log_ActionName, OperationLogType.SharePointGroup_Manage_Group_Member_Copy, actionUserAccount, sourceGroup.DisplayName, GroupsToString(groups));

            ExecuteOnWeb((site, web) =>
            {
                SPWeb sourceWeb = null;
                try
                {
                    // sourceWeb is owned by this delegate and disposed in its finally. A failure
                    // to open it, or any exception not caught further in, ends in the catch that
                    // logs InvalidSiteId with sourceWebId.
                    sourceWeb = site.OpenWeb(sourceWebId);
                    SPGroup sourceSharepointGroup = null;
                    try
                    {
                        // GetByID throws for an unknown ID. The catch logs InvalidGroup and leaves
                        // the group null, which skips all copying.
                        sourceSharepointGroup = sourceWeb.SiteGroups.GetByID(sourceGroup.Id);
                    }
                    catch (System.Exception)
                    {
                        CreateLogDetail(copyLogInfo, string.Empty, sourceWeb.Title, sourceWeb.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidGroup, sourceGroup.DisplayName));
                    }
                    if (sourceSharepointGroup != null)
                    {
                        web.AllowUnsafeUpdates = true;
                        List<string> errors = new List<string>();
                        List<SPGroup> targetSPGroups = new List<SPGroup>();
                        // Target groups are resolved once, before the member loop. Each missing ID
                        // adds its DisplayName to errors instead of stopping the copy.
                        foreach (GroupProfile profile in groups)
                        {
                            try
                            {
                                SPGroup targetSPGroup = web.SiteGroups.GetByID(profile.Id);
                                targetSPGroups.Add(targetSPGroup);
                            }
                            catch (System.Exception)
                            {
                                errors.Add(profile.DisplayName);
                            }
                        }
                        var targetGroups = targetSPGroups.ToArray();
                        foreach (string member in members)
                        {
                            try
                            {
                                // Each member's user is ensured once, then added to each resolved
                                // target group. An Error outcome from AddUser throws, so the
                                // member is logged as InvalidUser, although groups earlier in the
                                // array may already have received the user.
                                var spUser = PrincipalUtility.EnsureUser(web, member);
                                for (int i = 0; i < targetGroups.Length; i++)
                                {
                                    PrincipalUtility.AddUserType addUserType;
                                    // The returned group replaces the array entry, so later
                                    // members work with it.
                                    targetGroups[i] = PrincipalUtility.AddUser(web, targetGroups[i], member, out addUserType);
                                    if (addUserType == PrincipalUtility.AddUserType.Success)
                                    {
                                        targetGroups[i].AddUser(spUser);
                                    }
                                    else if (PrincipalUtility.AddUserType.Error == addUserType)
                                    {
                                        throw new System.Exception();
                                    }
                                }
                                // A member is logged as an Error naming every missing group
                                // whenever any target failed to resolve, even though it was added
                                // to the groups that did resolve. Example: with targets G1 and G2
                                // and G2 missing, errors = ["G2"], so each member goes into G1 and
                                // its detail reads InvalidGroup for "G2".
                                if (errors.Count > 0)
                                {
                                    CreateLogDetail(copyLogInfo, member, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidGroup, ConnectString(errors)));
                                }
                                else
                                {
                                    CreateLogDetail(copyLogInfo, member, web.Title, web.Url, OperationResultType.Success, string.Empty);
                                }
                            }
                            catch (System.Exception)
                            {
                                CreateLogDetail(copyLogInfo, member, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidUser, member));
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    CreateLogDetail(copyLogInfo, string.Empty, string.Empty, string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidSiteId, sourceWebId));
                }
                finally
                {
                    if (sourceWeb != null)
                    {
                        sourceWeb.Dispose();
                    }
                }
            }, targetSiteId, targetWebId, copyLogInfo);
            // Returned whether or not the delegate succeeded, and the outcomes are read from the
            // log's details.
            return copyLogInfo.Id.ToString();
        }

        /// <summary>
        /// Same flow as CopyUsers, except that a member is removed from the source group after
        /// joining the targets, and only when every target group resolved.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string MoveUsers(System.Guid targetSiteId, System.Guid targetWebId, IList<GroupProfile> groups, IList<string> members, System.Guid sourceWebId, GroupProfile sourceGroup, string sid)
        {
            string actionUserAccount = UserProfile.GetUserProfileBySid(sid).Name;
            var moveLogInfo = InitLogInfo(DomainResource.SharePointGroup_Move_Log_ActionName, OperationLogType.SharePointGroup_Manage_Group_Member_Move, actionUserAccount, sourceGroup.DisplayName, GroupsToString(groups));
            ExecuteOnWeb((site, web) =>
                {
                    SPWeb sourceWeb = null;
                    try
                    {
                        sourceWeb = site.OpenWeb(sourceWebId);
                        // Unlike in CopyUsers, the source web is opened for updates, because the
                        // source group is changed.
                        sourceWeb.AllowUnsafeUpdates = true;
                        SPGroup sorceSPGroup = null;
                        try
                        {
                            sorceSPGroup = sourceWeb.SiteGroups.GetByID(sourceGroup.Id);
                        }
                        catch (System.Exception)
                        {
                            CreateLogDetail(moveLogInfo, string.Empty, sourceWeb.Title, sourceWeb.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidGroup, sourceGroup.DisplayName));
                        }
                        if (sorceSPGroup != null)
                        {
                            web.AllowUnsafeUpdates = true;
                            List<string> errors = new List<string>();
                            List<SPGroup> targetSPGroups = new List<SPGroup>();
                            foreach (GroupProfile profile in groups)
                            {
                                try
                                {
                                    SPGroup targetSPGroup = web.SiteGroups.GetByID(profile.Id);
                                    targetSPGroups.Add(targetSPGroup);
                                }
                                catch (System.Exception)
                                {
                                    errors.Add(profile.DisplayName);
                                }
                            }
                            var receiveGroups = targetSPGroups.ToArray();
                            foreach (string member in members)
                            {
                                try
                                {
                                    var spUser = PrincipalUtility.EnsureUser(web, member);
                                    for (int i = 0; i < receiveGroups.Length; i++)
                                    {
                                        PrincipalUtility.AddUserType addUserType;
                                        receiveGroups[i] = PrincipalUtility.AddUser(web, receiveGroups[i], member, out addUserType);
                                        if (addUserType == PrincipalUtility.AddUserType.Success)
                                        {
                                            receiveGroups[i].AddUser(spUser);
                                        }
                                        else if (PrincipalUtility.AddUserType.Error == addUserType)
                                        {
                                            throw new System.Exception();
                                        }
                                    }
                                    // If any target group is missing, the member stays in the
                                    // source group and is logged as an Error, so a partial move
                                    // never removes it. It may still have been added to the
                                    // targets that did resolve.
                                    if (errors.Count > 0)
                                    {
                                        CreateLogDetail(moveLogInfo, member, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidGroup, ConnectString(errors)));
                                    }
                                    else
                                    {
                                        // Removal comes last, after every AddUser for this member
                                        // has gone through. An Error outcome throws before this
                                        // point, which keeps the member in the source group.
                                        sorceSPGroup.RemoveUser(spUser);
                                        CreateLogDetail(moveLogInfo, member, web.Title, web.Url, OperationResultType.Success, string.Empty);
                                    }
                                }
                                catch (System.Exception)
                                {
                                    CreateLogDetail(moveLogInfo, member, web.Title, web.Url, OperationResultType.Error, string.Format(DomainResource.Log_InvalidUser, member));
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        CreateLogDetail(moveLogInfo,string.Empty, string.Empty, string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidSiteId, sourceWebId));
                    }
                    finally
                    {
                        if (sourceWeb != null)
                        {
                            sourceWeb.Dispose();
                        }
                    }
                }
            , targetSiteId, targetWebId, moveLogInfo);
            return moveLogInfo.Id.ToString();
        }
    }
}
