/*
 * Abstract base for account checks. It keeps the login name passed to the constructor and leaves
 * it to subclasses to decide whether that account has a role assignment on a web or on one list of
 * a web.
 */
namespace ElriFen.PermissionTracking.BLL.AccontModule
{
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.SystemInterface.AccontModule;
    using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
    using ElriFen.PermissionTracking.BLL.PermissionLevelModule;
    public abstract class BaseAccount : IAccount
    {
        protected BaseAccount(string loginName)
        {
            this.LoginName = loginName;
        }

        public abstract bool HasAssignmentPermissionOnWeb(SPWeb web);

        public abstract bool HasAssignmentPermissionOnList(SPWeb web, Guid listId);

        /// <summary>
        /// Set only by the constructor; subclasses read it through base.LoginName.
        /// </summary>
        public string LoginName { get; private set; }
    }
}
