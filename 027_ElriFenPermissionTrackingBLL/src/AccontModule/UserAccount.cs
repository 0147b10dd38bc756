/*
 * Answers, for one login name, whether SharePoint's effective permission info on a web or on a
 * list holds any role assignment for that account. Any exception during the lookup leaves the
 * result false.
 */
namespace ElriFen.PermissionTracking.BLL.AccontModule
{
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.SharePoint;

    public class UserAccount : BaseAccount
    {
        public UserAccount(string loginName) : base(loginName)
        {
        }

        public override bool HasAssignmentPermissionOnWeb(SPWeb web)
        {
            bool hasAssignment = false;
            try
            {
                hasAssignment = web.GetUserEffectivePermissionInfo(base.LoginName).RoleAssignments.Count > 0;
            }
            catch
            {
            }
            return hasAssignment;
        }

        public override bool HasAssignmentPermissionOnList(SPWeb web, Guid listId)
        {
            bool hasAssignment = false;
            try
            {
                // If the list id is not in the web, the indexer throws, the catch takes it and the
                // method returns false.
                SPList list = web.Lists[listId];
                hasAssignment = list.GetUserEffectivePermissionInfo(base.LoginName).RoleAssignments.Count > 0;
            }
            catch
            {
            }
            return hasAssignment;
        }
    }
}
