/*
 * Contract for checking an account's right to assign permissions on a SharePoint web or on one of
 * its lists.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.SystemInterface.AccontModule
{
    public interface IAccount
    {
        bool HasAssignmentPermissionOnWeb(SPWeb web);

        bool HasAssignmentPermissionOnList(SPWeb web, Guid listId);
    }
}
