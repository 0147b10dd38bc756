/*
 * Authentication kinds; Unknow is 0, the value of any unset field.
 */
namespace ElriFen.PermissionTracking.BLL.PrincipalModule
{
    enum AuthenticationType
    {
        Unknow = 0,
        Windows = 1,
        Form = 2
    }
}
