/*
 * List operations: break or restore permission inheritance, and remove permissions for given
 * logins.
 */
namespace ElriFen.PermissionTracking.BLL.ListModule
{
    public interface IListEntity
    {
        void BreakInheritance();
        void InheritInheritance();
        void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins);
    }
}
