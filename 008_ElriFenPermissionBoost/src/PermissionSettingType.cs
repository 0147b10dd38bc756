/*
 * None is 0, so an unset field of this type reads as None.
 */
namespace ElriFen.PermissionBoost
{
    public enum PermissionSettingType
    {
        None,
        ItemPermission,
        FormPermission,
        ViewPermission
    }
}
