/*
 * Contract for asking whether the current user may enumerate permissions on, or view, a web, a
 * list or a folder. The list and folder checks take the containing SPWeb plus ids.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.SystemInterface.CurrentLoginUser
{
    public interface ICurrentLoginUser
    {
        bool DoesCurrentUserHasEnumeratePermissionsOnWeb(SPWeb web);

        bool DoesCurrentUserHasEnumeratePermissionsOnList(SPWeb web, Guid listId);

        bool DoesCurrentUserHasEnumeratePermissionsOnFolder(SPWeb web, Guid listId, Guid folderId);

        bool DoesCurrentUserHasPermissionsToViewWeb(SPWeb web);

        bool DoesCurrentUserHasPermissionsToViewList(SPWeb web, Guid listId);

        bool DoesCurrentUserHasPermissionsToViewFolder(SPWeb web, Guid listId, Guid folderId);
    }
}
