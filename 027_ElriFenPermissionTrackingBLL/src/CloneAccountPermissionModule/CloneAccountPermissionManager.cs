/*
 * Clones one principal's permissions onto a list of target principals for a set of items sent as
 * JSON, and records the work under a single operation log. CloneAccountPermisson creates and saves
 * the log, deserializes the item list, wraps each JSON object in an ItemRowAdapter and builds a
 * context carrying the clone options, the principals and the log. Each context goes either to a
 * sub-level cloner when sub-levels are included, or to a handler chain built by
 * CloneAccountPermissionHandlerChainGenerator that runs from web application down to item. A flag
 * saying whether SharePoint groups were already cloned is passed from one item's context to the
 * next, and the log's Id is returned as a string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ItemPermissionTrackingModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.Core.Aop.DependencyInjection;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.SharePoint.Aop.AopProxy;
using ElriFen.SharePoint.Aop.WrapAttribute;
using System;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    /// <summary>
    /// 克隆账户权限管理器类
    /// </summary>
    public class CloneAccountPermissionManager : ICloneAccountPermissionManager
    {       
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        /// <summary>
        /// 获取或设置身份安全标识符
        /// </summary>
        public string Sid { private get; set; }

        /// <summary>
        /// 获取操作者名称
        /// </summary>
        public string OperatorName
        {
            get
            {
                // The profile is looked up by Sid on every read, with no caching, so the name
                // follows whatever Sid is set when the log is built.
                UserProfile userProfile = UserProfile.GetUserProfileBySid(Sid);
                if (userProfile != null)
                {
                    return userProfile.Name;
                }
                // When no profile matches the Sid, the log records an empty operator name rather
                // than null.
                return string.Empty; 
            }
        }

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public CloneAccountPermissionManager(ILog log)
        {
            // MaxJsonLength of Int32.MaxValue lifts the serializer's default size cap so large
            // item payloads still deserialize, while RecursionLimit 100 bounds how deeply the JSON
            // may nest.
            JavaScriptSerializer = new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };
            AopProxyWrapper.Log = log;
        }

        
	#endregion

        #region CloneAccountPermisson(克隆账户权限)
        /// <summary>
        /// 克隆账户权限
        /// </summary>
        /// <param name="items">所有克隆许可权限的项</param>
        /// <param name="isCloneDirectlyPermission">克隆直接权限</param>
        /// <param name="isCloneSharePointGroup">克隆SharePoint组权限</param>
        /// <param name="isContainSubLevel">克隆下属目录权限</param>
        /// <param name="fromPrincipal">来源账户</param>
        /// <param name="toPrincipals">目标账户</param>
        /// <returns>日志ID</returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public string CloneAccountPermisson(string items, bool isCloneDirectlyPermission, bool isCloneSharePointGroup, bool isContainSubLevel,
                                                           PrincipalProfile fromPrincipal, List<PrincipalProfile> toPrincipals)                                         
        {           
            OperationLogInfo log = new OperationLogInfo
            {
                OperationLogType = OperationLogType.ClonePermission,
                Operator = OperatorName,
                Created = DateTime.UtcNow,
                ActionName = DomainResource.Log_ClonePermission_ActionName
            };
            // The from-user record points back to the log, so both ends of the link are set before
            // the log is saved.
            log.CloneOperationFromUserLogInfo = new CloneOperationFromUserLogInfo { FromUser = fromPrincipal.LoginName,
                OperationLogInfo = log 
            };
            // Saved before any item is processed, so the log entry exists even if every item
            // fails; the detail list is attached only after the save.
            log.Save();
            log.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
            // Carried across loop iterations to tell the next item's handling whether SharePoint
            // groups were already cloned.
            bool IsAlreadyCloneGroup = false;
            // An empty JSON array gives no iterations, and the method then returns the Id of a log
            // with no item work behind it.
            List<dynamic> itemList =  JavaScriptSerializer.Deserialize<List<dynamic>>(items);                              
            foreach (object item in itemList)
            {
                // JavaScriptSerializer turns JSON objects into Dictionary<string, object>, so
                // array elements that are plain numbers, strings or nested arrays are skipped.
                Dictionary<string, object> itemDictionary = item as Dictionary<string, object>;
                if (itemDictionary == null)
                {
                    continue;
                }
                ItemRowAdapter itemRowAdapter = new ItemRowAdapter(itemDictionary);
                CloneAccountPermissionContext cloneAccountPermissionContext = new CloneAccountPermissionContext(
                    itemRowAdapter.ItemRow, itemRowAdapter.ItemType, isCloneDirectlyPermission, isCloneSharePointGroup, fromPrincipal, toPrincipals)
                    {
                    OperationLogInfo = log,
                    IsAlreadyCloneSharePointGroup = IsAlreadyCloneGroup
                    };

                // An exception from one item is swallowed here, so the remaining items are still
                // processed and the log Id is still returned.
                try
                {
                    if (isContainSubLevel)
                    {
                        // The sub-level cloner receives the Sid as well as the context.
                        new CloneAccountPermissionSubLevel(cloneAccountPermissionContext, Sid).ClonePermission();
                    }
                    else
                    {
                        // A new handler chain is built for every item, and the context is handed
                        // to its first link, the web application handler.
                        CloneAccountPermissionHandlerChainGenerator.GenerateCloneAccountPermissionHandeler().HandleRequest(cloneAccountPermissionContext);
                    }
                }
                catch
                {
                }
                // Example: for items web, list item, list, the list item receives whatever flag
                // the web's handling left in its context, while the list starts with false because
                // the list item reset it.
                if (itemRowAdapter.ItemType == DataGridItemType.SPListItem || itemRowAdapter.ItemType == DataGridItemType.SPFolder)
                {
                    IsAlreadyCloneGroup = false;
                }
                else
                {

                    IsAlreadyCloneGroup = cloneAccountPermissionContext.IsAlreadyCloneSharePointGroup;
                }
            }
            return log.Id.ToString();
        }               
        #endregion
    }

    #region CloneAccountPermissionHandlerChainGenerator

    /// <summary>
    /// 克隆账户权限处理者链生成器类
    /// </summary>
    internal static class CloneAccountPermissionHandlerChainGenerator
    {
        #region GenerateCloneAccountPermissionHandeler(生成克隆账户权限处理者链)
        /// <summary>
        /// 生成克隆账户权限处理者链
        /// </summary>
        /// <returns>处理者链的首个处理者</returns>
        public static ICloneAccountPermissionHandler GenerateCloneAccountPermissionHandeler()
        {
            // New handler instances are created on every call, so the Successor links set below
            // are never shared between requests.
            ICloneAccountPermissionHandler webApplicationCloneAccountPermissionHandler = new WebApplicationCloneAccountPermissionHandler();
            ICloneAccountPermissionHandler webCloneAccountPermissionHandler = new WebCloneAccountPermissionHandler();
            ICloneAccountPermissionHandler listCloneAccountPermissionHandler = new ListCloneAccountPermissionHandler();
            ICloneAccountPermissionHandler folderCloneAccountPermissionHandler = new FolderCloneAccountPermissionHandler();
            ICloneAccountPermissionHandler documentSetCloneAccountPermissionHandler = new DocumentSetCloneAccountPermissionHandler();
            ICloneAccountPermissionHandler itemCloneAccountPermissionHandler = new ItemCloneAccountPermissionHandler();
            // The links below set the order web application, web, list, folder, document set, item,
            // so the first handler returned starts the whole chain.
            webApplicationCloneAccountPermissionHandler.Successor = webCloneAccountPermissionHandler;
            webCloneAccountPermissionHandler.Successor = listCloneAccountPermissionHandler;
            listCloneAccountPermissionHandler.Successor = folderCloneAccountPermissionHandler;
            folderCloneAccountPermissionHandler.Successor = documentSetCloneAccountPermissionHandler;
            documentSetCloneAccountPermissionHandler.Successor = itemCloneAccountPermissionHandler;
            return webApplicationCloneAccountPermissionHandler; 
        }
        #endregion
    }
	#endregion
}
