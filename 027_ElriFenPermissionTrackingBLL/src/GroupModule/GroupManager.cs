/*
 * Manages SharePoint site groups for a permission-tracking back end. It lists groups and their
 * members, checks site and group preconditions before changes, and creates, edits and deletes
 * groups. The read methods open an SPSite and SPWeb by id, walk the group collections and return
 * GroupProfile lists or a ResultDetailWrapper. The validation methods return a string that starts
 * with "0" or "1" and may carry "|"-prefixed messages. The write methods first save an
 * OperationLogInfo through InitLogInfo, then add one detail per target through CreateLogDetail as
 * each step succeeds or fails, and return the Id of a log record instead of throwing. Creation
 * also keeps the web's vti_associategroups property in step, using the two string helpers at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ElriFen.PermissionTracking.SystemInterface.GroupModule;
using Microsoft.SharePoint;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL;


using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Claims;
using ElriFen.SharePoint.Aop.WrapAttribute;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.Framework;

namespace ElriFen.PermissionTracking.BLL.GroupModule
{
   /// <summary>
   /// Keeps no per-call state besides the serializer; every API method opens and disposes its own
   /// SPSite and SPWeb.
   /// </summary>
   public class GroupManager:IGroupManager
    {
        #region constructor
        /// <summary>
        /// Set up once per instance in the constructor.
        /// </summary>
        private JavaScriptSerializer JavaScriptSerializer { get; set; }


        public GroupManager()
        {
            // Lifts the default JSON length cap to Int32.MaxValue and allows nesting up to 100
            // levels, so large payloads are not rejected for size.
            JavaScriptSerializer = new JavaScriptSerializer
            {
                MaxJsonLength = Int32.MaxValue,
                RecursionLimit = 100
            };
        }
        #endregion

        #region api
        /// <summary>
        /// Parses items as a site collection Guid, so a malformed string makes new Guid throw
        /// FormatException. Returns the id and name of every group in that collection's SiteGroups,
        /// read through the root web. Site and web are both disposed before the list is returned,
        /// and a collection with no groups yields an empty list.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        public List<GroupProfile> GetSiteCollectionGroups(string items)
        {
            List<GroupProfile> groupProfiles = new List<GroupProfile>();
            Guid siteCollectionId = new Guid(items);
            using (SPSite site = new SPSite(siteCollectionId))
            {
                using (SPWeb rootWeb = site.OpenWeb())
                {
                    foreach (SPGroup group in rootWeb.SiteGroups)
                    {
                        GroupProfile gProfile = new GroupProfile(group.ID, group.Name);
                        groupProfiles.Add(gProfile);
                    }
                }
            }
            return groupProfiles;
        }

        /// <summary>
        /// Collects the associated groups of the given web and of all its descendant webs through
        /// GetGroups, then wraps them for display. Items holds the GroupProfile objects, Propertys
        /// carries the web title under "title", and Structure lists three columns with localized
        /// headings. A group associated with several webs appears only once.
        /// </summary>
        [ElevatePrivilege]
        [LogException]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public ResultDetailWrapper GetGroupsAndMembers(Guid siteId, Guid webId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb rootWeb = site.OpenWeb(webId))
                {
                    List<GroupProfile> collection = new List<GroupProfile>();
                    List<int> groupIds = new List<int>();
                    // groupIds starts empty and is shared with the whole recursion, which is what
                    // lets duplicates found on subwebs be skipped.
                    GetGroups(collection, groupIds, rootWeb);
                    ResultDetailWrapper resultDetail = new ResultDetailWrapper();
                    resultDetail.Items = new List<object>();
                resultDetail.Propertys = new List<KeyValuePair<string, string>>();
    resultDetail.Propertys.Add(new KeyValuePair<string, string>("title", rootWeb.Title));
                    foreach (var item in collection)
                    {
                        resultDetail.Items.Add(item);
                    }
                    resultDetail.Structure = new List<ResultDetailStructure>()
                        {
                             new ResultDetailStructure{field="DisplayName",title=DomainResource.UI_Sharepoint_Col_GroupName},
                                new ResultDetailStructure{field="GroupOwner",title=DomainResource.UI_Sharepoint_Col_GroupOwner},
                                 new ResultDetailStructure{field="Members",title=DomainResource.UI_Sharepoint_Col_GroupMembers}
                        };
                    return resultDetail;
                }
            }
        }

        /// <summary>
        /// Recursive depth-first walk that adds each associated group of web not yet seen, then
        /// descends into each child web. Both lists are caller-owned accumulators, and groupIds
        /// must hold exactly the ids already in groupProfiles for the deduplication to hold.
        /// Example: if the root and one subweb both associate group 5, only the visit to the root
        /// adds it.
        /// </summary>
        public void GetGroups(List<GroupProfile> groupProfiles, List<int> groupIds, SPWeb web)
        {
            var groups = web.AssociatedGroups;
            foreach (SPGroup group in groups)
            {
                if (!groupIds.Contains(group.ID))
                {
                    // Members are the login names of the group's users, leaving out users named
                    // "System Account" and users whose login is SHAREPOINT\system. The owner is
                    // stored in its string form.
                    groupProfiles.Add(new GroupProfile(group.ID, group.Name, group.Owner.ToString(), group.Users.Cast < SPUser > ().Where(user=>user.Name != "System Account" && user.LoginName != "SHAREPOINT\\system" && (user.Name != "Systemkonto" || user.LoginName != "SHAREPOINT\\system")).Select(user=>user.LoginName).ToList ()));
                    // Recording the id straight after adding it is what lets webs visited later in
                    // the walk skip the same group.
                    groupIds.Add(group.ID);
                }
            }
            //获取基于该点继承的web上的group
            foreach (SPWeb childWeb in web.Webs)
            {
                // Each SPWeb handed out by web.Webs has to be disposed, so the using disposes it
                // after its subtree has been walked. The starting web is not disposed here, so the
                // caller keeps ownership of it.
                using (childWeb)
                {
                    GetGroups(groupProfiles, groupIds, childWeb);
                }
            }
        }

        /// <summary>
        /// Takes the user out of every group they currently belong to.
        /// </summary>
        public void RemoveGroupsUserBelongsTo(SPUser user)
        {
            SPGroupCollection groups = user.Groups;
            // ToList takes a snapshot first, so that RemoveByID does not change the collection
            // being enumerated.
            foreach (SPGroup group in groups.Cast<SPGroup>().ToList())
            {
                user.Groups.RemoveByID(group.ID);
            }
        }

        /// <summary>
        /// Reports whether the site's web application uses claims authentication. If the site
        /// cannot be opened, the error text is appended; an unknown id gives "0|" followed by the
        /// no-site message built from "Site" and the id.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [LogException]
        public string IsFormAuthBySiteID(Guid siteID)
        {
            //0-false;1-true;|后为错误log
            var result="0";
            try
            {
                using (SPSite curSite = new SPSite(siteID))
                {
                    if (curSite.WebApplication.UseClaimsAuthentication)
                    {
                        result = "1";
                    }
                }
            }
            catch
            {
                result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString());
            }
            return result;
        }

        /// <summary>
        /// Runs the same claims check as IsFormAuthBySiteID, then, when groupName is given,
        /// confirms the group exists among the site groups as seen from the web. Each failure
        /// appends its own "|message", so a result can read "1|" plus the no-group message when
        /// claims is on but the group is missing. An empty or null groupName skips the group check
        /// entirely.
        /// </summary>
        [ElevatePrivilege]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public string ValidateSharePointGroupWhenAddUsers(Guid siteID,Guid webID, string groupName)
        {
            //0-false;1-true;|后为错误log
            var result = "0";
            try
            {

                using (SPSite curSite = new SPSite(siteID))
                {
                    if (curSite.WebApplication.UseClaimsAuthentication)
                    {
                        result = "1";
                    }
                    if (!String.IsNullOrEmpty(groupName))
                    {
                        try
                        {
                            using (SPWeb oWeb = curSite.OpenWeb(webID))
                            {
                                try
                                {
                                    // The SPGroupCollection string indexer throws when no group
                                    // has that name, so the catch below and the null check both
                                    // produce the same no-group message.
                                    SPGroup group = oWeb.SiteGroups[groupName];
                                    if (group == null)
                                    {
                                        result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName);
                                    }
                                }
                                catch
                                {
                                    result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName);
                                }
                            }
                        }
                        catch
                        {
                            // Reached when OpenWeb fails for webID; this message names the web id
                            // rather than the site id.
                            result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString());
                        }
                    }
                }
            }
            catch
            {
                // Catches a failure to open the site; result stays "0" because the claims check
                // never ran.
                result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString());
            }
            return result;
        }

        /// <summary>
        /// Checks a proposed group name for clashes before a create or an edit, after the same
        /// claims check. Only the claims digit is produced when siteID or webID is Guid.Empty, or
        /// when groupId and groupName are both empty. A clash appends the conflict-name message
        /// once and stops the scan.
        /// </summary>
        [ElevatePrivilege]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public string ValidateSharePointGroupInfo(Guid siteID, Guid webID, string groupId, string groupName)
        {
            //0-false;1-true;|后为错误log
            var result = "0";
            try
            {

                if (siteID != Guid.Empty)
                {
                    using (SPSite curSite = new SPSite(siteID))
                    {
                        if (curSite.WebApplication.UseClaimsAuthentication)
                        {
                            result = "1";
                        }
                        if (webID != Guid.Empty)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(groupId) || !String.IsNullOrEmpty(groupName))
                                {
                                    using (SPWeb oWeb = curSite.OpenWeb(webID))
                                    {
                                        SPGroupCollection oGroups = oWeb.SiteGroups;

                                        if (oGroups != null)
                                        {
                                            // Loop through the group collection
                                            foreach (SPGroup oGroup in oGroups)
                                            {
                                                // Without a groupId (a new group), any existing
                                                // group whose name matches is a clash.
                                                if (string.IsNullOrEmpty(groupId))
                                                {
                                                    // Matching ignores case and surrounding spaces, so
                                                    // "Editors " matches "editors".
                                                    if (oGroup.Name.ToLower().Trim() == groupName.ToLower().Trim())
                                                    {
                                                        result += "|" + DomainResource.SharePointGroup_Conflict_Name;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // With a groupId (an edit), a match clashes only if
                                                    // it belongs to a different group, so keeping or
                                                    // re-casing the group's own name passes. Example:
                                                    // groupId "7" and groupName " editors " pass against
                                                    // group 7 "Editors" but clash with group 9
                                                    // "Editors".
                                                    if (oGroup.Name.ToLower().Trim() == groupName.ToLower().Trim() && oGroup.ID != Convert.ToInt32(groupId))
                                                    {
                                                        result += "|" + DomainResource.SharePointGroup_Conflict_Name;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString());
                            }
                        }
                    }
                }
            
            }
            catch
            {
                result += "|" + string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString());
            }
            return result;
        }

        /// <summary>
        /// 创建group
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="webID"></param>
        /// <param name="groupName"></param>
        /// <param name="groupDesc"></param>
        /// <param name="owner"></param>
        /// <param name="members"></param>
        /// <param name="permissionLevels"></param>
        /// <param name="sid"></param>
        /// <returns></returns>

        [ElevatePrivilege]
        [LogException]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public string CreateSharePointGroup(Guid siteID, Guid webID, string groupName, string groupDesc, Dictionary<string, string> owner, List<string> members, List<Dictionary<string, string>> permissionLevels, string sid)
        {
            // Creates a group on the web that holds the permissions for webID, then optionally
            // adds members and grants permission levels, logging each stage. Each stage is caught
            // separately, so a failure is recorded and later stages still run as long as the group
            // exists. Returns the id of the first log that recorded an error, or the main create
            // log's id when none did. The operator name comes from the user profile for sid.
            var operatorName = UserProfile.GetUserProfileBySid(sid).Name;
            // Saved before any SharePoint work, so that even a failed site open has a record to
            // attach its detail to and return.
            var logInfo = InitLogInfo(DomainResource.SharePointGroup_Create_Log_ActionName, OperationLogType.GroupCreate, DateTime.UtcNow, operatorName, groupName);
            // Each later stage gets its own log; errorlog remembers which log to return.
            OperationLogInfo logInfoAddMembers = null;
            OperationLogInfo logInfoGrantPermission = null;
            OperationLogInfo errorlog = null;
            bool hasError = false;
            try
            {
                using (SPSite root = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb rootWeb = root.OpenWeb(webID))
                        {
                            // FirstUniqueAncestorWeb is the web itself or its nearest parent with
                            // its own role assignments, so the group's permissions are granted
                            // where the web's permissions are actually defined.
                            SPWeb operateWeb = rootWeb.FirstUniqueAncestorWeb;

                            // Allows this web to be changed from the current request without the
                            // usual form digest check.
                            operateWeb.AllowUnsafeUpdates = true;

                            SPGroupCollection groups = operateWeb.SiteGroups;


                            if (groups != null)
                            {
                                SPMember owner_user = null;
                                try
                                {
                                    // When PrincialType is "4", LoginName is looked up as the name
                                    // of an existing site group; otherwise it is resolved to a
                                    // user with PrincipalUtility.EnsureUser. If either lookup
                                    // fails, the whole method stops and returns the main log's id.
                                    if (owner["PrincialType"] == "4")
                                    {
                                        owner_user = groups[owner["LoginName"]];
                                    }
                                    else
                                    {
                                        owner_user = PrincipalUtility.EnsureUser(operateWeb, owner["LoginName"]);
                                    }
                                }
                                catch
                                {
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, owner["LoginName"]));
                                    hasError = true;
                                    errorlog = logInfo;
                                    return errorlog.Id.ToString();
                                }

                                SPGroup groupInstance = null;
                                try
                                {
                                    // Adds the group with no default user, then reads it back by
                                    // name to get the SPGroup and its id.
                                    groups.Add(groupName, owner_user, null, groupDesc);
                                    groupInstance = groups[groupName];

                                    // vti_associategroups holds the web's associated group ids as
                                    // text. The new id is parsed into that list, appended and
                                    // written back, so the group shows among rootWeb's associated
                                    // groups, the set GetGroups walks. Example: "3;5" becomes
                                    // "3;5;12" for new group 12.
                                    string value = rootWeb.Properties["vti_associategroups"];
                                    List<int> ids = null;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        ids = ParseAssociateGroupsFromString(value);
                                    }
                                    else
                                    {
                                        ids = new List<int>();
                                    }

                                    ids.Add(groupInstance.ID);

                                    value = ConvertAssociateGroupsToString(ids);

                                    rootWeb.Properties["vti_associategroups"] = value;
                                    // rootWeb can be a different object from operateWeb, so it
                                    // needs its own flag before its properties are updated.
                                    rootWeb.AllowUnsafeUpdates = true;
                                    rootWeb.Properties.Update();

                                    // Records success for the creation stage only; the member and
                                    // permission stages log to their own records.
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Success, string.Empty);
                                }
                                catch
                                {
                                    // If Add succeeded but the property update threw,
                                    // groupInstance is already set and the later stages still run.
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, DomainResource.SharePointGroup_Create_LogDetail_ErrorMessage_CreateGroup);
                                    hasError = true;
                                    errorlog = logInfo;
                                }
                                // Members and permissions are attempted only when the group was
                                // created and read back.
                                if (groupInstance != null)
                                {
                                    try
                                    {
                                        if (members != null && members.Count > 0)
                                        {
                                            logInfoAddMembers = InitLogInfo(DomainResource.SharePointGroup_Create_Log_ActionName_AddUsers, OperationLogType.GroupCreateAddingMember, DateTime.UtcNow, operatorName, groupName);
                                            SPUser addSPUser = null;
                                            for (int i = 0; i < members.Count; i++)
                                            {
                                                try
                                                {
                                                    // EnsureUser resolves the login first;
                                                    // PrincipalUtility.AddUser then reports its outcome
                                                    // through AddUserType.
                                                    addSPUser = PrincipalUtility.EnsureUser(operateWeb, members[i]);

                                                    PrincipalUtility.AddUserType AddUserType;

                                                    // The group instance returned here is the one that
                                                    // later iterations and the permission stage use.
                                                    groupInstance = PrincipalUtility.AddUser(operateWeb, groupInstance, members[i], out AddUserType);

                                                    // Only a Success outcome adds the resolved user in
                                                    // this method, and AddToGroup becomes an error
                                                    // through the catch. Any other outcome logs success
                                                    // without an AddUser call here.
                                                    if (AddUserType == PrincipalUtility.AddUserType.Success)
                                                    {
                                                        groupInstance.AddUser(addSPUser);
                                                    }
                                                    else if (PrincipalUtility.AddUserType.AddToGroup == AddUserType)
                                                    {
                                                        throw new Exception();
                                                    }

                                                    CreateLogDetail(logInfoAddMembers, addSPUser.LoginName, rootWeb.Title, rootWeb.Url, OperationResultType.Success, string.Empty);
                                                }
                                                catch
                                                {
                                                    // A failed member is logged by its raw input string,
                                                    // and the loop moves on to the next member.
                                                    CreateLogDetail(logInfoAddMembers, members[i], rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, members[i]));
                                                    if (!hasError)
                                                    {
                                                        hasError = true;
                                                    }
                                                    // The first failing stage wins; a later stage never
                                                    // replaces an errorlog that is already set.
                                                    if (errorlog == null)
                                                    {
                                                        errorlog = logInfoAddMembers;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Reached only if something outside the per-member try
                                        // throws.
                                        CreateLogDetail(logInfoAddMembers, string.Empty, rootWeb.Title, rootWeb.Url, OperationResultType.Error, DomainResource.SharePointGroup_Create_LogDetail_ErrorMessage_AddUsers);
                                        hasError = true;
                                        if (errorlog == null)
                                        {
                                            errorlog = logInfoAddMembers;
                                        }
                                    }

                                    try
                                    {
                                        if (permissionLevels != null && permissionLevels.Count > 0)
                                        {
                                            logInfoGrantPermission = InitLogInfo(DomainResource.Log_GrantPermission_ActionName, OperationLogType.GroupCreateAssigningPermission, DateTime.UtcNow, operatorName, groupName);
                                            // Builds bindings from the requested levels. Each
                                            // entry needs an "Id" that parses as an int and a
                                            // "Text" used in messages.
                                            SPRoleDefinitionBindingCollection roleDefinitionBindings = new SPRoleDefinitionBindingCollection();
                                            SPRoleDefinitionCollection roleDefinitions = operateWeb.RoleDefinitions;
                                            var notFoundLevel = string.Empty;

                                            for (int i = 0; i < permissionLevels.Count; i++)
                                            {
                                                try
                                                {
                                                    roleDefinitionBindings.Add(roleDefinitions.GetById(Int32.Parse(permissionLevels[i]["Id"])));
                                                }
                                                catch
                                                {
                                                    // Ids that fail to parse or are unknown add their
                                                    // Text, separated by spaces. Two bad levels "Read"
                                                    // and "Edit" give "Read Edit ", which is trimmed in
                                                    // the message.
                                                    notFoundLevel += (permissionLevels[i]["Text"] + " ");
                                                }

                                            }
                                            if (string.IsNullOrEmpty(notFoundLevel.Trim()))
                                            {
                                                CreateLogDetail(logInfoGrantPermission, groupName, operateWeb.Title, operateWeb.Url, OperationResultType.Success, string.Empty);
                                            }
                                            else
                                            {
                                                // Unknown levels point errorlog here but leave
                                                // hasError unset; the valid levels are still granted
                                                // below.
                                                CreateLogDetail(logInfoGrantPermission, groupName, operateWeb.Title, operateWeb.Url, OperationResultType.Error, string.Format(DomainResource.Log_PermissionLevelNotFound, notFoundLevel.Trim()));
                                                if (errorlog == null)
                                                {
                                                    errorlog = logInfoGrantPermission;
                                                }
                                            }
                                            // If every level was rejected, nothing is granted, so
                                            // no role assignment without bindings is added.
                                            if (roleDefinitionBindings.Count != 0)
                                            {

                                                SPRoleAssignment roleAssignment = new SPRoleAssignment(groupInstance);

                                                // role定义集合放到角色分配 
                                                roleAssignment.ImportRoleDefinitionBindings(roleDefinitionBindings);

                                                // 角色分配授权给web 
                                                operateWeb.RoleAssignments.Add(roleAssignment);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        CreateLogDetail(logInfoGrantPermission, groupName, operateWeb.Title, operateWeb.Url, OperationResultType.Error, DomainResource.SharePointGroup_Create_LogDetail_ErrorMessage_PermissionLevel);
                                        hasError = true;
                                        if (errorlog == null)
                                        {
                                            errorlog = logInfoGrantPermission;
                                        }
                                    }
                                }
                                
                            }
                        }
                    }
                    catch
                    {
                        // Reached when OpenWeb fails or an exception escapes the stages; this
                        // detail has no account or scope.
                        CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                        hasError = true;
                        errorlog = logInfo;
                    }
                }
            }
            catch
            {
                CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
                hasError = true;
                errorlog = logInfo;
            }
            // errorlog is set when any stage failed, and then its id is returned instead of the
            // main log's.
            if (errorlog == null)
            {
                return logInfo.Id.ToString();
            }
            else
            {
                return errorlog.Id.ToString();
            }
        }

        [LogException]
        [ElevatePrivilege]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public string EditSharePointGroup(Guid siteID, Guid webID, string oldGroupName, string groupName, string groupDesc, Dictionary<string, string> owner, List<Dictionary<string, string>> permissionLevels, string sid)
        {
            // Renames the group found by oldGroupName, updates its description and owner, and
            // replaces its role assignment on the web that holds the permissions, all under one
            // main log. Every failure writes a detail to that same log, and a single success
            // detail is added at the end only if nothing failed. The main log id is always
            // returned.
            var operatorName = UserProfile.GetUserProfileBySid(sid).Name;
            var logInfo = InitLogInfo(DomainResource.SharePointGroup_Edit_Log_ActionName, OperationLogType.GroupModify, DateTime.UtcNow, operatorName, groupName);
            var hasError = false;
            // Set inside the using, so the final success detail can use them after the web has
            // been disposed.
            var webAddr = string.Empty;
            var webUrl = string.Empty;
            try
            {
                using (SPSite root = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb rootWeb = root.OpenWeb(webID))
                        {
                            SPWeb operateWeb = rootWeb.FirstUniqueAncestorWeb;
                            webAddr = rootWeb.Title;
                            webUrl = rootWeb.Url;
                            operateWeb.AllowUnsafeUpdates = true;

                            SPGroupCollection groups = operateWeb.SiteGroups;
                            if (groups != null)
                            {
                                SPMember owner_user = null;
                                try
                                {
                                    // Resolves the owner the same way CreateSharePointGroup does;
                                    // a failed lookup returns early with the main log id.
                                    if (owner["PrincialType"] == "4")
                                    {
                                        owner_user = groups[owner["LoginName"]];
                                    }
                                    else
                                    {
                                        owner_user = PrincipalUtility.EnsureUser(operateWeb, owner["LoginName"]);
                                    }
                                }
                                catch
                                {
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoUserOrGroup, owner["LoginName"]));
                                    hasError = true;
                                    int errorLogId = logInfo.Id;
                                    return errorLogId.ToString();
                                }

                                SPGroup group = null;
                                try
                                {
                                    // The indexer throws for an unknown name; the resulting error
                                    // detail names the new groupName.
                                    group = groups[oldGroupName];
                                }
                                catch
                                {
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoGroup, groupName));
                                    hasError = true;
                                    int errorLogId = logInfo.Id;
                                    return errorLogId.ToString();
                                }

                                try
                                {
                                    group.Name = groupName;
                                    // The description is kept in the Notes field of the group's
                                    // item in the site user info list, found by group id, so it is
                                    // written there rather than on the SPGroup.
                                    var item = operateWeb.SiteUserInfoList.GetItemById(group.ID);
                                    item[SPBuiltInFieldId.Notes] = groupDesc;
                                    item.Update();
                                    group.Owner = owner_user;
                                    // The new name and owner are saved only by this Update, which
                                    // runs after the item update.
                                    group.Update();

                                }
                                catch
                                {
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_Edit_LogDetail_ErrorMessage, oldGroupName));
                                    hasError = true;
                                }


                                try
                                {
                                    // The group's existing assignment on operateWeb is removed
                                    // first, so the requested levels replace it rather than add to
                                    // it. With null or empty permissionLevels, the group is left
                                    // with no assignment on this web.
                                    operateWeb.RoleAssignments.Remove(group);

                                    if (permissionLevels != null && permissionLevels.Count > 0)
                                    {
                                        SPRoleDefinitionBindingCollection roleDefinitionBindings = new SPRoleDefinitionBindingCollection();
                                        SPRoleDefinitionCollection roleDefinitions = operateWeb.RoleDefinitions;
                                        var notFoundLevel = string.Empty;

                                        for (int i = 0; i < permissionLevels.Count; i++)
                                        {
                                            try
                                            {
                                                roleDefinitionBindings.Add(roleDefinitions.GetById(Int32.Parse(permissionLevels[i]["Id"])));
                                            }
                                            catch
                                            {
                                                notFoundLevel += (permissionLevels[i]["Text"] + " ");
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(notFoundLevel.Trim()))
                                        {
                                            // The missing level names are logged as the account
                                            // name, and hasError is set so no success detail is
                                            // added.
                                            CreateLogDetail(logInfo, notFoundLevel, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.Log_PermissionLevelNotFound, notFoundLevel.Trim()));
                                            hasError = true;
                                        }
                                        if (roleDefinitionBindings.Count != 0)
                                        {
                                            SPRoleAssignment roleAssignment = new SPRoleAssignment(group);
                                            roleAssignment.ImportRoleDefinitionBindings(roleDefinitionBindings);

                                            // 角色分配授权给web 
                                            operateWeb.RoleAssignments.Add(roleAssignment);
                                        }
                                    }
                                }
                                catch
                                {
                                    // Also covers the Remove call throwing.
                                    CreateLogDetail(logInfo, groupName, rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_Edit_LogDetail_ErrorMessage_PermissionLevel, groupName));
                                    hasError = true;
                                }
                            }
                        }
                    }
                    catch
                    {
                        CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                        hasError = true;
                    }
                }
            }
            catch
            {
                CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
                hasError = true;
            }
            // One success detail covers the whole edit.
            if (!hasError)
            {
                CreateLogDetail(logInfo, groupName, webAddr, webUrl, OperationResultType.Success, string.Empty);
            }
            return logInfo.Id.ToString();
        }

        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        [ElriFen.SharePoint.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedException]
        public string DeleteSharePointGroup(Guid siteID, Guid webID, List<Dictionary<string, string>> groups, string sid)
        {
            // Removes each listed group by its "Id" from the web's site groups and logs one detail
            // per group under its "Name". A failure on one group is logged and the remaining
            // groups are still tried. The main log id is always returned, and an empty list leaves
            // only the main log.
            var operatorName = UserProfile.GetUserProfileBySid(sid).Name;
            var logInfo = InitLogInfo(DomainResource.SharePointGroup_Delete_Log_ActionName, OperationLogType.GroupDelete, DateTime.UtcNow, operatorName);
            try
            {
                using (SPSite root = new SPSite(siteID))
                {
                    try
                    {
                        using (SPWeb rootWeb = root.OpenWeb(webID))
                        {
                            //delete the group
                            rootWeb.AllowUnsafeUpdates = true;
                            SPGroupCollection spGroups = rootWeb.SiteGroups;
                            if (spGroups != null && groups.Count > 0)
                            {
                                for (int i = 0; i < groups.Count; i++)
                                {
                                    try
                                    {
                                        // Int32.Parse and RemoveByID both throw into the per-group
                                        // catch, for example on an Id of "" or an id that is no
                                        // longer present.
                                        spGroups.RemoveByID(Int32.Parse(groups[i]["Id"]));
                                        CreateLogDetail(logInfo, groups[i]["Name"], rootWeb.Title, rootWeb.Url, OperationResultType.Success, string.Empty);
                                    }
                                    catch
                                    {
                                        CreateLogDetail(logInfo, groups[i]["Name"], rootWeb.Title, rootWeb.Url, OperationResultType.Error, string.Format(DomainResource.SharePointGroup_Delete_LogDetail_ErrorMessage, groups[i]["Name"]));
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", webID.ToString()));
                    }
                }
            }
            catch
            {
                CreateLogDetail(logInfo, "", "", "", OperationResultType.Error, string.Format(DomainResource.SharePointGroup_LogDetail_ErrorMessage_NoSite, "Site", siteID.ToString()));
            }
            return logInfo.Id.ToString();
        }
        #endregion

        #region 日志插入
        /// <summary>
        /// Creates the main operation log, always stamped with the current UTC time, and saves it
        /// at once so the API methods can attach details to it and return its Id.
        /// </summary>
        private OperationLogInfo InitLogInfo(string actionName, OperationLogType logType, DateTime StartDate, string operatorDesc, string groupOperationGroupName)
        {
            OperationLogInfo logInfo = new OperationLogInfo();
            logInfo.ActionName = actionName;
            logInfo.OperationLogType = logType;
            logInfo.Created = DateTime.UtcNow;
            logInfo.Operator = operatorDesc;
            logInfo.GroupOperationGroupName = groupOperationGroupName;
            logInfo.Save();
            return logInfo;
        }

        /// <summary>
        /// Overload for operations that span several groups; it stores an empty group name.
        /// </summary>
        private OperationLogInfo InitLogInfo(string actionName, OperationLogType logType, DateTime StartDate, string operatorDesc)
        {
            return InitLogInfo(actionName, logType, StartDate, operatorDesc, string.Empty);
        }

        /// <summary>
        /// Creates one result row under mainLogInfo, adds it to the in-memory detail list (created
        /// on first use) and saves that row on its own, so details already written stay even if a
        /// later step throws.
        /// </summary>
        private void CreateLogDetail(OperationLogInfo mainLogInfo, string accountName, string scopeName, string url, OperationResultType resultType, string message)
        {
            PermissionOperationLogDetailInfo logDetailInfo = new PermissionOperationLogDetailInfo();
            logDetailInfo.AccountName = accountName;
            logDetailInfo.ScopeName = scopeName;
            logDetailInfo.Url = url;
            logDetailInfo.OperationLogInfo = mainLogInfo;
            logDetailInfo.ResultType = resultType;
            logDetailInfo.Message = message;
            if (mainLogInfo.OperationLogDetailInfos == null)
            {
                mainLogInfo.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
            }
            mainLogInfo.OperationLogDetailInfos.Add(logDetailInfo);
            logDetailInfo.Save();
        }

        /// <summary>
        /// Joins ids with ';' using invariant-culture digits, so [3, 5, 12] gives "3;5;12" and an
        /// empty list gives "".
        /// </summary>
        private string ConvertAssociateGroupsToString(List<int> groupIds)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < groupIds.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }
                sb.Append(groupIds[i].ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverses ConvertAssociateGroupsToString. Empty pieces, non-numbers, zero or negative ids
        /// and repeats are dropped, and the original order is kept; "3;;5;x;-1;3" gives [3, 5].
        /// </summary>
        private List<int> ParseAssociateGroupsFromString(string str)
        {
            List<int> ids = new List<int>();
            if (!string.IsNullOrEmpty(str))
            {
                foreach (string item in str.Split(';'))
                {
                    int groupId;
                    if (!string.IsNullOrEmpty(item) && int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out groupId) && groupId > 0 && !ids.Contains(groupId))
                    {
                        ids.Add(groupId);
                    }
                }
            }
            return ids;
        }
        #endregion
    }
}
