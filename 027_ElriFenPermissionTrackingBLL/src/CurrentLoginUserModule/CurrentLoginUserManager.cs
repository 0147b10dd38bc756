/*
 * Answers whether a given login has enumerate permissions on a web, or on a list inside that web.
 * Each method opens the site in the given URL zone and the web by id, both disposed by using
 * blocks. It hands the check to a CurrentLoginUser for that login, obtained through
 * AopProxyWrapper.GetProxy so the call goes through the proxy. The result stays false unless the
 * check returns true.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.CurrentLoginUser;
using ElriFen.SharePoint.Aop.AopProxy;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.SharePoint.Aop.WrapAttribute;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.CurrentLoginUserModule
{
    public class CurrentLoginUserManager : ICurrentLoginUserManager
    {
        [ElevatePrivilege]
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        public bool DoesCurrentUserHasEnumeratePermissionsOnWeb(Guid siteId, Guid webId, string userLoginName, SPUrlZone urlZone)
        {
            bool isCurrentUserHasEnumeratePermissionsOnWeb = false;
            // A new proxy is built on every call, bound to the login name passed in.
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<CurrentLoginUser, ICurrentLoginUser>(new CurrentLoginUser(userLoginName));
            using (var site = new SPSite(siteId,urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    isCurrentUserHasEnumeratePermissionsOnWeb = currentLoginUser.DoesCurrentUserHasEnumeratePermissionsOnWeb(web);
                }
            }
            return isCurrentUserHasEnumeratePermissionsOnWeb;
        }

        [ElevatePrivilege]
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        public bool DoesCurrentUserHasEnumeratePermissionsOnList(Guid siteId, Guid webId, Guid listId, string userLoginName, SPUrlZone urlZone)
        {
            bool isCurrentUserHasEnumeratePermissionsOnWeb = false;
            // Same flow as the web check, with the list id passed through to the list check.
            ICurrentLoginUser currentLoginUser = AopProxyWrapper.GetProxy<CurrentLoginUser, ICurrentLoginUser>(new CurrentLoginUser(userLoginName));
            using (var site = new SPSite(siteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    isCurrentUserHasEnumeratePermissionsOnWeb = currentLoginUser.DoesCurrentUserHasEnumeratePermissionsOnList(web, listId);
                }
            }
            return isCurrentUserHasEnumeratePermissionsOnWeb;
        }
    }
}
