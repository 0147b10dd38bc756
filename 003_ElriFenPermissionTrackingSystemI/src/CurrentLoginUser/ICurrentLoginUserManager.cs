/*
 * Contract for the enumerate-permissions check on a web or a list, located by site and web ids,
 * with the user's login name and URL zone passed in explicitly.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.CurrentLoginUser
{
    public interface ICurrentLoginUserManager
    {
        bool DoesCurrentUserHasEnumeratePermissionsOnWeb(Guid siteId, Guid webId, string userLoginName, SPUrlZone urlZone);

        bool DoesCurrentUserHasEnumeratePermissionsOnList(Guid siteId, Guid webId, Guid listId, string userLoginName, SPUrlZone urlZone);
    }
}
