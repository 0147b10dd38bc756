/*
 * Turns a stored operation log, looked up by action id through
 * OperationLogInfo.GetOperationLogInfo, into rows and metadata that a detail view can show.
 * GetPermissionOperationDetails maps every detail record to a PermissionOperationDetail. The two
 * ResultDetailWrapper methods fill a wrapper in a fixed order: CreateStruct adds the column
 * definitions, AppendPermissionLogs adds the matching rows, and then properties or messages are
 * added. CreateStruct and AppendPermissionLogs each choose their shape by OperationLogType, so
 * their lists of types must stay in step or the rows will not match the columns. An unknown id
 * yields empty collections rather than null ones.
 */
namespace ElriFen.PermissionTracking.BLL.OperationLogModule
{
    #region directives

    using System.Collections.Generic;

    using ElriFen.Core.Aop.WrapAttribute;    
    using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    #endregion

    /// <summary>
    /// The operation detail log manager class.
    /// </summary>
    public class OperationDetailLogManager : IOperationDetailLogManager
    {
        /// <summary>
        /// Gets the current user's security trimmed permission operation detail items.
        /// </summary>
        /// <param name="actionId">The action id of the operation.</param>
        /// <returns>The current user's security trimmed permission operation detail items.</returns>
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [ElevatePrivilege]
        [NotThrowException]
        public IList<PermissionOperationDetail> GetPermissionOperationDetails(int actionId)
        {
            // The lookup can return null for an unknown id, and the record's detail collection can
            // also be null. Both cases are checked below.
            OperationLogInfo info = OperationLogInfo.GetOperationLogInfo(actionId);
            // The result list is created before any check, so a missing log or a log without
            // detail records returns an empty list rather than null.
            IList<PermissionOperationDetail> gridInfos = new List<PermissionOperationDetail>();

            if (info != null)
            {
                if (info.OperationLogDetailInfos != null)
                {
                    foreach (var operationLogDetailInfo in info.OperationLogDetailInfos)
                    {
                        // Every detail record is mapped, whatever the log type, and the result
                        // type is stored as its enum name through ToString. Inheritance records
                        // are not read here at all, unlike in AppendPermissionLogs.
                        gridInfos.Add(new PermissionOperationDetail(
                                          operationLogDetailInfo.AccountName,
                                          operationLogDetailInfo.ScopeName,
                                          operationLogDetailInfo.Url,
                                          operationLogDetailInfo.ResultType.ToString(),
                                          operationLogDetailInfo.Message));
                    }
                }
            }

            return gridInfos;
        }

        /// <summary>
        /// Gets the settings center permission operation log details.
        /// </summary>
        /// <param name="actionId">The action id of the operation.</param>
        /// <returns>The permission operation log detail items.</returns>
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public ResultDetailWrapper GetSettingsCenterPermissionOperationLogDetails(int actionId)
        {
            // The Items, Propertys and Structure collections are created before the lookup, so a
            // caller always gets non-null lists even for an unknown id. Messages is not assigned
            // here; only GetOperationDetailLogs fills it.
            ResultDetailWrapper resultDetail = new ResultDetailWrapper();

            resultDetail.Items = new List<object>();
            resultDetail.Propertys = new List<KeyValuePair<string, string>>();
            resultDetail.Structure = new List<ResultDetailStructure>();
            OperationLogInfo info = OperationLogInfo.GetOperationLogInfo(actionId);

            if (info != null)
            {
                // Properties are appended in a fixed order: id, then creation date, then the
                // entries that depend on the log type below.
                resultDetail.Propertys.Add(
                    new KeyValuePair<string, string>(DomainResource.Dialog_LogDetail_Id, info.Id.ToString()));
                // Created is converted to the server's local time and formatted with the current
                // culture's default date pattern.
                resultDetail.Propertys.Add(
                    new KeyValuePair<string, string>(
                        DomainResource.Dialog_LogDetail_Date, info.Created.ToLocalTime().ToString()));

                // Columns must be built before rows. Passing false makes AppendPermissionLogs list
                // every detail record, not just the failed ones.
                CreateStruct(resultDetail.Structure, info.OperationLogType);
                AppendPermissionLogs(info, resultDetail, false);

                // For RemoveDeadUser the scope shown is the first detail record's ScopeName. It
                // becomes an empty string when the log has no detail records.
                if (info.OperationLogType == OperationLogType.RemoveDeadUser)
                {
                    resultDetail.Propertys.Add(
                        new KeyValuePair<string, string>(
                        DomainResource.Dialog_LogDetail_Scope, info.OperationLogDetailInfos.Count > 0 ? info.OperationLogDetailInfos[0].ScopeName : ""));
                }

                // The source account is added only when the clone source information was loaded
                // with the log.
                if (info.OperationLogType == OperationLogType.ClonePermissions && info.CloneOperationFromUserLogInfo != null)
                {
                    resultDetail.Propertys.Add(
                        new KeyValuePair<string, string>(
                            DomainResource.Dialog_LogDetail_SourceAccount, info.CloneOperationFromUserLogInfo.FromUser));
                }

                // Both group branches read GroupOperationGroupName. For user changes it is shown
                // as the group name, and for copy or move it is shown as the source, with
                // TargetGroup as the destination.
                if (info.OperationLogType == OperationLogType.SharePointGroupUserChanged
                    || info.OperationLogType == OperationLogType.SharePointGroupRemovedUser)
                {
                    resultDetail.Propertys.Add(
                        new KeyValuePair<string, string>(
                            DomainResource.SharePointGroup_LogDetail_GroupOperationGroupName, info.GroupOperationGroupName));
                }
                else if (
                    info.OperationLogType == OperationLogType.SharePointGroupCopy
                    || info.OperationLogType == OperationLogType.SharePointGroupMove)
                {
                    resultDetail.Propertys.Add(
                        new KeyValuePair<string, string>(
                        DomainResource.SharePointGroup_LogDetail_SourceGroupName, info.GroupOperationGroupName));
                    resultDetail.Propertys.Add(
                        new KeyValuePair<string, string>(
                            DomainResource.SharePointGroup_LogDetail_TargetGroupName, info.TargetGroup));
                }     
                }

            return resultDetail;
        }

        /// <summary>
        /// Gets the settings center log detail items.
        /// </summary>
        /// <param name="actionId">The action id of the operation.</param>
        /// <returns>The settings center log detail items.</returns>
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [ElevatePrivilege]
        [NotThrowException]
        public ResultDetailWrapper GetOperationDetailLogs(int actionId)
        {
            // Unlike GetSettingsCenterPermissionOperationLogDetails, this method adds no id or
            // date properties. It fills Messages instead and lists only failed records.
            ResultDetailWrapper resultDetail = new ResultDetailWrapper();

            resultDetail.Items = new List<object>();
            resultDetail.Propertys = new List<KeyValuePair<string, string>>();
            resultDetail.Structure = new List<ResultDetailStructure>();
            resultDetail.Messages = new List<string>();

            OperationLogInfo info = OperationLogInfo.GetOperationLogInfo(actionId);

            if (info != null)
            {
                CreateStruct(resultDetail.Structure, info.OperationLogType);
                // Passing true makes AppendPermissionLogs query again for records whose result is
                // Fail, rather than using all records loaded with the log.
                AppendPermissionLogs(info, resultDetail, true);
                // Adds the failure and success texts that belong to this log type.
                AppendMessage(resultDetail.Messages, info.OperationLogType);
            }           

            return resultDetail;
        }

        /// <summary>
        /// Each listed type adds exactly two entries, failure text first and success text second,
        /// so index 0 is always the failure text and index 1 the success text. A type not listed
        /// here adds nothing and leaves the list empty.
        /// </summary>
        private void AppendMessage(List<string> messages, OperationLogType logType)
        {
            switch (logType)
            {
                case OperationLogType.RemoveDeadUser:
                    messages.Add(DomainResource.Dialog_ClearDeadUsersOperation_Fail);
                    messages.Add(DomainResource.Dialog_ClearDeadUsersOperation_Success);
                    break;
                case OperationLogType.ImportPermissions:
                    messages.Add(DomainResource.Dialog_ImportPermissionsOperation_Fail);
                    messages.Add(DomainResource.Dialog_ImportPermissionsOperation_Success);
                    break;
                case OperationLogType.RemovePermissions:
                    messages.Add(DomainResource.Dialog_RemoveUserPermissionOperation_Fail);
                    messages.Add(DomainResource.Dialog_RemoveUserPermissionOperation_Success);
                    break;
                case OperationLogType.GrantPermissions:
                    messages.Add(DomainResource.Dialog_GrantPermissionOperation_Fail);
                    messages.Add(DomainResource.Dialog_GrantPermissionOperation_Success);
                    break;
                case OperationLogType.EditPermissions:
                    messages.Add(DomainResource.Dialog_EditPermissionOperation_Fail);
                    messages.Add(DomainResource.Dialog_EditPermissionOperation_Success);
                    break;
                case OperationLogType.DeletePermissions:
                    messages.Add(DomainResource.Dialog_DeletePermissionOperation_Fail);
                    messages.Add(DomainResource.Dialog_DeletePermissionOperation_Success);
                    break;
                case OperationLogType.ClonePermissions:
                    messages.Add(DomainResource.Dialog_ClonePermissionsOperation_Fail);
                    messages.Add(DomainResource.Dialog_CloneOperation_Success);
                    break;
                case OperationLogType.ChangeInheritance:
                    messages.Add(DomainResource.Dialog_ChangeInheritanceOperation_Fail);
                    messages.Add(DomainResource.Dialog_ChangeInheritanceOperation_Success);
                    break;
                case OperationLogType.CreateSharePointGroup:
                    messages.Add(DomainResource.SharePointGroup_Create_Fail);
                    messages.Add(DomainResource.SharePointGroup_Create_Success);
                    break;
                case OperationLogType.SharePointGroupUserChanged:
                    messages.Add(DomainResource.SharePointGroup_Create_AddUsers_Fail);
                    messages.Add(DomainResource.SharePointGroup_Create_AddUsers_Success);
                    break;
                case OperationLogType.SharePointGroupRemovedUser:
                    messages.Add(DomainResource.SharePointGroupMember_Remove_Fail);
                    messages.Add(DomainResource.SharePointGroupMember_Remove_Success);
                    break;
                case OperationLogType.SharePointGroupDelete:
                    messages.Add(DomainResource.SharePointGroup_Delete_Fail);
                    messages.Add(DomainResource.SharePointGroup_Delete_Success);
                    break;
                case OperationLogType.SharePointGroupEdit:
                    messages.Add(DomainResource.SharePointGroup_Edit_Fail);
                    messages.Add(DomainResource.SharePointGroup_Edit_Success);
                    break;
                case OperationLogType.SiteCollectionDeleteUser:
                    messages.Add(DomainResource.SiteCollection_DeleteUser_Fail);
                    messages.Add(DomainResource.SiteCollection_DeleteUser_Success);
                    break;
                case OperationLogType.SharePointGroupCopy:
                    messages.Add(DomainResource.SharePointGroup_Copy_Fail);
                    messages.Add(DomainResource.SharePointGroup_Copy_Success);
                    break;
                case OperationLogType.SharePointGroupMove:
                    messages.Add(DomainResource.SharePointGroup_Move_Fail);
                    messages.Add(DomainResource.SharePointGroup_Move_Success);
                    break;
                case OperationLogType.SiteCollectionDeleteDomainGroups:
                    messages.Add(DomainResource.SiteCollection_DeleteDomainGroups_Fail);
                    messages.Add(DomainResource.SiteCollection_DeleteDomainGroups_Success);
                    break;
            }
        }

        /// <summary>
        /// Adds detail rows in one of two shapes. The 16 permission and group types add
        /// PermissionOperationDetail rows that carry an account. ChangeInheritance adds
        /// InheritanceOperationDetail rows that have no account. Any other type adds no rows.
        /// </summary>
        private static void AppendPermissionLogs(OperationLogInfo operationLogInfo, ResultDetailWrapper resultDetail, bool bGetFailed)
        {
            if (operationLogInfo.OperationLogType == OperationLogType.GrantPermissions
                   || operationLogInfo.OperationLogType == OperationLogType.RemovePermissions
                   || operationLogInfo.OperationLogType == OperationLogType.ClonePermissions
                   || operationLogInfo.OperationLogType == OperationLogType.RemoveDeadUser
                   || operationLogInfo.OperationLogType == OperationLogType.ImportPermissions
                   || operationLogInfo.OperationLogType == OperationLogType.EditPermissions
                   || operationLogInfo.OperationLogType == OperationLogType.DeletePermissions
                   || operationLogInfo.OperationLogType == OperationLogType.CreateSharePointGroup
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupUserChanged
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupRemovedUser
                   || operationLogInfo.OperationLogType == OperationLogType.SiteCollectionDeleteUser
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupDelete
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupEdit
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupCopy
                   || operationLogInfo.OperationLogType == OperationLogType.SharePointGroupMove
                   || operationLogInfo.OperationLogType == OperationLogType.SiteCollectionDeleteDomainGroups)
            {
                // When bGetFailed is true, the records are fetched separately with a filter on
                // OperationResultType.Fail. When it is false, the records already held by the log
                // object are used as they are.
                IList<PermissionOperationLogDetailInfo> operationLogDetailInfos = bGetFailed
                                                                                      ? PermissionOperationLogDetailInfo.GetPermissionOperationLogDetailInfos(operationLogInfo, OperationResultType.Fail)
                                                                                      : operationLogInfo.OperationLogDetailInfos;

                // Each record becomes one row with account, scope, URL, result name and message.
                // The result enum is turned into text with ToString.
                foreach (PermissionOperationLogDetailInfo operationLogDetailInfo in operationLogDetailInfos)
                {
                    resultDetail.Items.Add(
                        new PermissionOperationDetail(
                            operationLogDetailInfo.AccountName,
                            operationLogDetailInfo.ScopeName,
                            operationLogDetailInfo.Url,
                            operationLogDetailInfo.ResultType.ToString(),
                            operationLogDetailInfo.Message));
                }
            }
            else if (OperationLogType.ChangeInheritance == operationLogInfo.OperationLogType)
            {
                // This is the same failed-only versus all-records choice as above, applied to the
                // inheritance detail records.
                IList<InheritanceOperationLogDetailInfo> inheritanceOperationLogDetailInfos = bGetFailed
                                                                                                   ? InheritanceOperationLogDetailInfo.GetInheritanceOperationLogDetailInfos(operationLogInfo, OperationResultType.Fail)
                                                                                                   : operationLogInfo.InheritanceLogDetailInfos;

                foreach (InheritanceOperationLogDetailInfo inheritanceOperationLogDetailInfo in inheritanceOperationLogDetailInfos)
                {
                    // Inheritance rows hold no account, which matches the four columns
                    // CreateStruct builds for ChangeInheritance.
                    resultDetail.Items.Add(
                        new InheritanceOperationDetail(
                            inheritanceOperationLogDetailInfo.ScopeName,
                            inheritanceOperationLogDetailInfo.Url,
                            inheritanceOperationLogDetailInfo.ResultType.ToString(),
                            inheritanceOperationLogDetailInfo.Message));
                }
            }
        }

        /// <summary>
        /// Appends the column definitions for a log type. Each field is a fixed key and each title
        /// comes from a DomainResource string. A type without a case adds no columns.
        /// </summary>
        private static void CreateStruct(List<ResultDetailStructure> structures, OperationLogType logType)
        {
            switch (logType)
            {
                // This shared case holds the same types as the permission branch of
                // AppendPermissionLogs, except RemoveDeadUser, which has its own shorter column
                // set below.
                case OperationLogType.GrantPermissions:
                case OperationLogType.RemovePermissions:
                case OperationLogType.ClonePermissions:
                case OperationLogType.ImportPermissions:
                case OperationLogType.EditPermissions:
                case OperationLogType.DeletePermissions:
                case OperationLogType.CreateSharePointGroup:
                case OperationLogType.SharePointGroupUserChanged:
                case OperationLogType.SharePointGroupDelete:
                case OperationLogType.SharePointGroupEdit:
                case OperationLogType.SharePointGroupRemovedUser:
                case OperationLogType.SiteCollectionDeleteUser:
                case OperationLogType.SharePointGroupCopy:
                case OperationLogType.SharePointGroupMove:
                case OperationLogType.SiteCollectionDeleteDomainGroups:
                    structures.Add(new ResultDetailStructure { field = "AccountName", title = DomainResource.LogUI_RemovePermission_Detail_AccountName });
                    structures.Add(new ResultDetailStructure { field = "Scope", title = DomainResource.LogUI_RemovePermission_Detail_Scope });
                    structures.Add(new ResultDetailStructure { field = "Url", title = DomainResource.LogUI_RemovePermission_Detail_Url });
                    structures.Add(new ResultDetailStructure { field = "Result", title = DomainResource.LogUI_RemovePermission_Detail_Result });
                    structures.Add(new ResultDetailStructure { field = "Message", title = DomainResource.LogUI_PermissionDetail_Message });

                    // Index 0 is assumed to be the AccountName column just added. That holds only
                    // because both callers pass a freshly created, empty list.
                    if (OperationLogType.ClonePermissions == logType)
                    {
                        structures[0].title = DomainResource.LogUI_ClonePermission_Detail_TargetUser;
                    }

                    break;
                // There is no account column here, because inheritance rows carry no account.
                case OperationLogType.ChangeInheritance:
                    structures.Add(new ResultDetailStructure { field = "Scope", title = DomainResource.LogUI_Inheritance_Detail_Scope });
                    structures.Add(new ResultDetailStructure { field = "Url", title = DomainResource.LogUI_Inheritance_Detail_Url });
                    structures.Add(new ResultDetailStructure { field = "Result", title = DomainResource.LogUI_Inheritance_Detail_Result });
                    structures.Add(new ResultDetailStructure { field = "Message", title = DomainResource.LogUI_PermissionDetail_Message });

                    break;
                // Dead-user logs show only the account, result and message columns. The Result
                // title is borrowed from the inheritance resource string. The rows built for this
                // type still carry scope and URL values, but no columns are defined to show them.
                case OperationLogType.RemoveDeadUser:
                    structures.Add(new ResultDetailStructure { field = "AccountName", title = DomainResource.LogUI_ClearDeadAccount_Detail_DeadUser });
                    structures.Add(new ResultDetailStructure { field = "Result", title = DomainResource.LogUI_Inheritance_Detail_Result });
                    structures.Add(new ResultDetailStructure { field = "Message", title = DomainResource.LogUI_PermissionDetail_Message });
                    break;
            }
        }
    }
}
