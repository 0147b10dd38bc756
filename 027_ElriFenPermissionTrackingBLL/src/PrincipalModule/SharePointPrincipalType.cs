/*
 * User or group principal kinds; User shares SPUser's value, 0.
 */
namespace ElriFen.PermissionTracking.BLL.PrincipalModule
{
    enum SharePointPrincipalType
    {
        SPUser = 0,
        SPGroup = 1,
        // The name SearchAccountPermissionRepository uses.
        User = SPUser
    }
}
