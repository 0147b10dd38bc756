/*
 * Contract for copying one principal's permissions to a list of other principals, with flags for
 * direct permissions, SharePoint group memberships and sub-levels. Sid is write-only and is
 * supplied apart from the call's arguments.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

namespace ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule
{
    public interface ICloneAccountPermissionManager
    {
        string Sid { set; }
        string CloneAccountPermisson(string items, bool isCloneDirectlyPermission, bool isCloneSharePointGroup, bool isContainSubLevel, PrincipalProfile fromPrincipal, List<PrincipalProfile> toPrincipals);
    }
}
