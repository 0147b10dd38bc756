/*
 * Picks whether a batch operation adds permissions (0) or removes them (1).
 */
namespace ElriFen.PermissionBoost
{
    public enum PermissionBatchType
    {
        AddPermission,
        RemovePermission
    }
}
