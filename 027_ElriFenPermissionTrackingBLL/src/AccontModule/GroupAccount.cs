/*
 * Reports whether a SharePoint group, found by its login name among the web's site groups, holds a
 * role assignment of its own on a web or a list. Both checks return false rather than throw when a
 * lookup fails.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.AccontModule
{
    public class GroupAccount : BaseAccount
    {
        public GroupAccount(string loginName)
            : base(loginName)
        {
        }

        public override bool HasAssignmentPermissionOnWeb(SPWeb web)
        {
            var result = false;
            // A web with no role assignments answers false without looking the group up at all.
            if (web.RoleAssignments.Count > 0)
            {
                try
                {
                    // Any exception from finding the group or its assignment is swallowed, so the
                    // result stays false.
                    var groupAssignment = web.RoleAssignments.GetAssignmentByPrincipal(web.SiteGroups[LoginName]);
                    if (groupAssignment != null)
                    {
                        result = true;
                    }
                }
                catch
                {
                }
            }

            return result;
        }

        public override bool HasAssignmentPermissionOnList(SPWeb web, Guid listId)
        {
            var result = false;
            try
            {
                // Unlike the web check, the list lookup sits inside the try, so an unknown listId
                // also yields false.
                var list = web.Lists[listId];
                if (list.RoleAssignments.Count > 0)
                {
                    var groupAssignment = list.RoleAssignments.GetAssignmentByPrincipal(web.SiteGroups[LoginName]);
                    if (groupAssignment != null)
                    {
                        result = true;
                    }
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
