/*
 * Adding, New and Creating share value 0, so only Editing (1) differs from them.
 */
namespace ElriFen.PermissionBoost
{
    internal enum PermissionPartState
    {
        Adding,
        New = Adding,
        Creating = Adding,
        Editing
    }
}
