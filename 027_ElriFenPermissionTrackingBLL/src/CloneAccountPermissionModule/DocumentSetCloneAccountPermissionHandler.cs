using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    /// <summary>
    /// Adds nothing to its base class, so document sets are cloned exactly as the base handler does
    /// it.
    /// </summary>
    class DocumentSetCloneAccountPermissionHandler:CloneAccountPermissionHandler
    {
    }
}
