/*
 * Three kinds of permission product, numbered 0 to 2 in declaration order.
 */
namespace ElriFen.PermissionBoost
{
    internal enum PermissionProductType
    {
        ItemPermission,
        ColumnViewPermission,
        PermissionBatch
    }
}
