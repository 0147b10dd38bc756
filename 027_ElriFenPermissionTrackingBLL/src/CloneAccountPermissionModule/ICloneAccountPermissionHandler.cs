/*
 * Contract for one link in a permission-cloning chain: HandleRequest returns a string, or defers
 * to Successor.
 */
using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    interface ICloneAccountPermissionHandler
    {
        string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext);
        ICloneAccountPermissionHandler Successor { get; set; }
    }
}
