/*
 * Removes principals' permissions from a JSON list of selected items. When removeDirectly is set,
 * it first passes the same items to ChangeInheritanceManager. It then saves one operation log
 * entry. Each item becomes a row and a RemovePermissionContext, and each context runs through a
 * newly generated handler chain. The saved entry's Id is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.Policies;
using ElriFen.PermissionTracking.BLL.ChangeInheritanceModule;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.RemovePermissionModule;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    public class RemovePermissionManager : IRemovePermissionManager
    {
        private JavaScriptSerializer Serializer { get; set; }

        public RemovePermissionManager()
        {
            Serializer = new JavaScriptSerializer();
        }

        [ElevatePrivilege]
        [LogExceptionAttribute]
        [NotThrowExceptionAttribute]
        [SPDoesNotCatchAccessDeniedException]
        public int RemoveUserPermission(string selectedItemJson, bool removeGroup, bool removeDirectly, List<PrincipalProfile> principalProfiles, string sid)
        {
            // Each element is expected to deserialize to a dictionary; any other shape becomes
            // null when cast for ItemRowAdapter below.
            var selectedItems = Serializer.Deserialize<List<object>>(selectedItemJson);

            // An unknown SID yields no profile, and the log then records an empty operator name.
            var user = UserProfile.GetUserProfileBySid(sid);

            if (removeDirectly)
            {
                var changeInheritanceManager = new ChangeInheritanceManager();
                changeInheritanceManager.ChangeInheritance(selectedItems, true, sid);

            }

            var logInfo = new OperationLogInfo
            {
                OperationLogType = OperationLogType.DeletePermission,
                ActionName = DomainResource.Log_RemovePermission_ActionName,
                Created = DateTime.UtcNow,
                Operator = user == null ? string.Empty : user.Name
            };

            // The entry is saved before any handler runs, and every context receives this same
            // entry.
            logInfo.Save();
            // Group removal is requested for the first item of each site collection; groups live at
            // site level, so one removal covers every item of that site collection.
            var groupRemovedSiteIds = new HashSet<string>();
            // Select is lazy, so each Add happens as the loop reaches that item. Add returns false
            // for a SiteId already seen, and && skips Add entirely when removeGroup is false.
            // Example: items from sites A, A and B get group flags true, false, true. A row that
            // is not a DataGridRow passes a null SiteId, which the set also counts only once.
            foreach (var removePermissionContext in selectedItems.Select(item => new ItemRowAdapter(item as Dictionary<string, object>).ItemRow).Select(itemRow => new RemovePermissionContext(itemRow, removeGroup && groupRemovedSiteIds.Add((itemRow as DataGridRow)?.SiteId), removeDirectly, principalProfiles, logInfo)))
            {
                // A fresh handler chain is built for every item.
                RemovePermissionHandlerGenerator.GenerateRemovePermissionHandler().HandleRequest(removePermissionContext);
            }
            return logInfo.Id;
        }


    }
}
