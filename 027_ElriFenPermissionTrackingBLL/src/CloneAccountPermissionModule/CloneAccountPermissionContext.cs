/*
 * Holds the settings and the current target of one clone-account-permission run, so they can be
 * handed as a single object down a chain of handlers. The constructor fixes the source principal,
 * the target principals and the clone options for the whole run. UpdateContext then repoints the
 * same instance at each securable object as the object is visited. SecurableObject stays null
 * until the first UpdateContext call.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    internal class CloneAccountPermissionContext
    {
        public CloneAccountPermissionContext(object itemRow, DataGridItemType itemType, bool isCloneDirectlyPermission,
                                             bool isCloneSharePointGroup, PrincipalProfile fromPrincipal,
                                             List<PrincipalProfile> toPrincipals)
        {
            ItemRow = itemRow;
            ItemType = itemType;
            IsCloneDirectlyPermission = isCloneDirectlyPermission;
            IsCloneSharePointGroup = isCloneSharePointGroup;
            FromPrincipal = fromPrincipal;
            ToPrincipals = toPrincipals;
            SecurableObject = null;
        }

        /// <summary>
        /// Only the row, the item type and the securable object change per visit; the principals
        /// and clone flags set by the constructor stay the same for the whole run.
        /// </summary>
        public void UpdateContext(object itemRow, DataGridItemType itemType, SPSecurableObject securableObject)
        {
            ItemRow = itemRow;
            ItemType = itemType;
            SecurableObject = securableObject;
        }

        public object ItemRow { get; private set; }

        public DataGridItemType ItemType { get; private set; }

        public bool IsCloneDirectlyPermission { get; private set; }

        public bool IsCloneSharePointGroup { get; private set; }

        public PrincipalProfile FromPrincipal { get; private set; }

        public List<PrincipalProfile> ToPrincipals { get; private set; }

        public SPSecurableObject SecurableObject { get; private set; }

        /// <summary>
        /// Publicly settable and not reset by UpdateContext, so a value set while handling one
        /// object is still seen when later objects are handled with the same instance.
        /// </summary>
        public bool IsAlreadyCloneSharePointGroup { get; set; }

        public OperationLogInfo OperationLogInfo { get; internal set; }
    }
}
