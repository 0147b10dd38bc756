/*
 * Builds paged grid data for the operation log view and can empty the log store. GetPageItemInfo
 * reads one page of OperationLogInfo records through the ActiveRecord entity and turns each into a
 * PageItemInfo row. It returns those rows with a fixed five-column layout and the total record
 * count. GetWindowTitle supplies the localized dialog title placed in each row's markup.
 * ClearAllLogs removes every stored record, so later page requests come back empty. The class has
 * no fields, and the public methods share no state between calls.
 */
namespace ElriFen.PermissionTracking.BLL.OperationLogModule
{
    using ElriFen.Core.Aop.WrapAttribute;
    
    using SharePoint.Aop.WrapAttribute;
    using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
    using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
    using Castle.ActiveRecord;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Stateless implementation of IOperationLogManager. Each call reads or deletes through static
    /// OperationLogInfo and ActiveRecordBase members, so one instance can serve repeated calls.
    /// </summary>
    public class OperationLogManager : IOperationLogManager
    {
        /// <summary>
        /// Returns one page of rows together with the count of all stored logs. pageIndex and
        /// pageItemCount go unchanged to GetOperationLogInfos, so their base and limits are
        /// whatever that method defines.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        public PageInfo GetPageItemInfo(int pageIndex, int pageItemCount)
        {
            // Each row gets an HTML snippet that opens the detail dialog with the log Id and a
            // title chosen by log type; the dialog and resultDetailDialog object live on the
            // client page. Created is converted to server local time and formatted with the
            // current culture. The title is escaped for the script string and the attribute (titles
            // such as Delete SharePoint group "{0}" hold quotes, which ended the attribute early).
            List<PageItemInfo> pageItemList = (from OperationLogInfo operationLogInfo in OperationLogInfo.GetOperationLogInfos(pageIndex, pageItemCount)
                                               select new PageItemInfo(operationLogInfo.ActionName, operationLogInfo.Id, operationLogInfo.Created.ToLocalTime().ToString(), operationLogInfo.Operator,
                                                   string.Format("<div onclick=\"window.resultDetailDialog.ShowDetail({0}, '{1}');\" style=\"text-decoration:underline;\">{2}</div>", operationLogInfo.Id, System.Web.HttpUtility.HtmlAttributeEncode(System.Web.HttpUtility.JavaScriptStringEncode(GetWindowTitle(operationLogInfo.OperationLogType))), Resources.DomainResource.LogInfo_DetailValue))).ToList();

            // The column widths sum to 100% (20 + 10 + 20 + 20 + 30). Widening one column means
            // narrowing another to keep the grid within its container.
            List<ResultDetailStructure> resultDetail = new List<ResultDetailStructure>
            { 
                new ResultDetailStructure 
                { 
                    field = "ActionName", 
                    name = Resources.DomainResource.LogInfo_ActionColumnTitle, 
                    width = "20%" 
                },

                new ResultDetailStructure 
                { 
                    field = "Id",
                    name = Resources.DomainResource.LogInfo_IDTitle,
                    width = "10%" 
                },
                
                new ResultDetailStructure 
                { 
                    field = "CreateDateTime",
                    name = Resources.DomainResource.LogInfo_CreatedTitle,
                    width = "20%" 
                },
    
                new ResultDetailStructure { field = "Operator",
                    name = Resources.DomainResource.LogInfo_OperatorTitle, 
                    width = "20%" 
                },

                new ResultDetailStructure { field = "Detail",
                    name = Resources.DomainResource.LogInfo_DetailTitle, 
                    width = "30%" 
                }
            };

            // The total comes from a separate count query and not from pageItemList.Count. This
            // lets the pager compute page numbers, for example 45 logs at 20 per page gives 3
            // pages while this page holds at most 20 rows.
            return new PageInfo(OperationLogInfo.GetOperationLogInfosCount(), pageItemList, resultDetail);
        }

        /// <summary>
        /// Deletes every OperationLogInfo record in one DeleteAll call with no filter, and nothing
        /// is kept or copied first. Afterward GetPageItemInfo yields an empty row list and whatever
        /// total the count query reports for the emptied store.
        /// </summary>
        [ElevatePrivilege]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        public void ClearAllLogs()
        {
            ActiveRecordBase<OperationLogInfo>.DeleteAll();
        }

        /// <summary>
        /// Maps a log type to its localized detail-dialog title. For example, DeleteSharePointGroup
        /// yields the LogDetail_DeleteSharePointGroup resource string. Types not listed in the
        /// switch leave title as string.Empty, so the dialog opens with a blank title instead of
        /// failing.
        /// </summary>
        private string GetWindowTitle(OperationLogType operationLogType)
        {
            string title = string.Empty;

            switch (operationLogType)
            {
                case OperationLogType.ChangePermissionInheritance:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_ChangeInheritance;
                    break;
                case OperationLogType.CleanDeadUser:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_CleanDeadUser;
                    break;
                case OperationLogType.ClonePermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_ClonePermisson;
                    break;
                case OperationLogType.GrantPermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_GrantPermisson;
                    break;
                case OperationLogType.ImportPermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_ImportPermission;
                    break;
                case OperationLogType.RemovePermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_RemovePermission;
                    break;
                case OperationLogType.DeletePermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_DeletePermission;
                    break;
                case OperationLogType.EditPermission:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_EditPermission;
                    break;
                case OperationLogType.CreateSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_CreateSharePointGroup;
                    break;
                case OperationLogType.DeleteSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_DeleteSharePointGroup;
                    break;
                case OperationLogType.CreateSharePointGroupAndAddUsers:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_CreateSharePointGroup_AddUsers;
                    break;
                case OperationLogType.RemoveUsersFromSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_RemoveUsersFromSharePointGroup;
                    break;
                case OperationLogType.DeleteUserFromSiteCollection:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_DeleteUsersFromSiteCollection;
                    break;
                case OperationLogType.EditSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_EditSharePointGroup;
                    break;
                case OperationLogType.CopyUsersToSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_CopyUsersToSharePointGroup;
                    break;
                case OperationLogType.MoveUsersToSharePointGroup:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_MoveUsersToSharePointGroup;
                    break;
                case OperationLogType.DeleteDomainGroupsFromSiteCollection:
                    title = ElriFen.PermissionTracking.BLL.Resources.DomainResource.LogDetail_DeleteDomainGroupsFromSiteCollection;
                    break;
                // An OperationLogType member added later needs its own case here. Otherwise its
                // rows show an empty dialog title.
                default:
                    break;
            }

            return title;
        }
    }
}
