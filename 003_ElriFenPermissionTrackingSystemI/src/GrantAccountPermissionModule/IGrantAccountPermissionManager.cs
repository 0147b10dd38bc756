using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;

namespace ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule
{
    /// <summary>
    /// Chooses whether accounts gain access through group membership or through a direct role
    /// assignment.
    /// </summary>
    public enum GrantType
    {
         AddAcountToGroup,
         GrantPermissionDirectly,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Directly = GrantPermissionDirectly,
        DirectlyGrantType = GrantPermissionDirectly,
        SharePointGroup = AddAcountToGroup,
        GroupGrantType = AddAcountToGroup,
        /// <summary>Several accounts and scopes at once (GrantAccountPermissionManager's batch path).</summary>
        Batch = 2,
    }

    public interface IGrantAccountPermissionManager
    {
        /// <summary>
        /// Depending on grantType, either groupProfiles or permissionLevelInfos supplies the target
        /// of the grant; the result is returned as a string.
        /// </summary>
        string GrantAccountPermission(string items,GrantType grantType,List<PrincipalProfile> grantPrincipals,    List<PermissionLevelInfo> permissionLevelInfos,List<GroupProfile> groupProfiles,string sid);
    }
}
