/*
 * Removal chain link: HandleRequest returns nothing, and Seccsessor holds the next handler in the
 * chain.
 */
using ElriFen.PermissionTracking.SystemInterface.RemovePermissionModule;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    interface IRemovePermissionHandler
    {
        void HandleRequest(RemovePermissionContext removePermissionContext);
        IRemovePermissionHandler Seccsessor { get; set; }      
    }
}
