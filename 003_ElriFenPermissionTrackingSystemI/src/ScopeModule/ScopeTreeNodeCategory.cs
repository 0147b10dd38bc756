/*
 * Names the three kinds of scope a tree node can represent.
 */
namespace ElriFen.PermissionTracking.SystemInterface.ScopeModule
{
    public enum ScopeTreeNodeCategory
    {
        Web,
        List,
        Folder
    }
}
