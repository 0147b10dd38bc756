/*
 * Carries the inputs of one grant-account-permission request, namely the target row, the
 * principals, the grant type, the groups and the permission levels, together with the operation
 * log that the handlers write to. HasGrantUserToGroup is the only property that can be set after
 * construction.
 */
using System.Collections.Generic;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class GrantAccountPermissionContext
    {
        public GrantAccountPermissionContext(object itemRow, DataGridItemType itemType,
            List<PrincipalProfile> principals, GrantType grantAccountType,
            List<GroupProfile> groupProfiles, List<PermissionLevelInfo> permissionLevelInfo, OperationLogInfo operationLogInfo)
        {
            ItemRow = itemRow;
            ItemType = itemType;
            GrantPrincipals = principals;
            GrantAccountType = grantAccountType;
            GrantGroupProfiles = groupProfiles;
            GrantPermissionLevelInfo = permissionLevelInfo;
            OperationLogInfo = operationLogInfo;
            // Replaces any existing detail list on the given log with a new empty one, so each
            // context starts with no details; a null operationLogInfo throws here.
            OperationLogInfo.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
        }

        public DataGridItemType ItemType { get; private set; }

        public object ItemRow { get; private set; }

        public List<PrincipalProfile> GrantPrincipals { get; private set; }

        public GrantType GrantAccountType { get; private set; }

        public List<GroupProfile> GrantGroupProfiles { get; private set; }

        public List<PermissionLevelInfo> GrantPermissionLevelInfo { get; private set; }

        public OperationLogInfo OperationLogInfo { get; private set; }

        /// <summary>
        /// Publicly settable; the handlers that share this context can use it to record whether a
        /// user was already added to a group.
        /// </summary>
        public bool HasGrantUserToGroup { get; set; }
    }
}
