using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    /// <summary>
    /// Adds nothing to its base class, so document sets are cloned exactly as the base handler does
    /// it.
    /// </summary>
    class DocumentSetCloneAccountPermissionHandler:CloneAccountPermissionHandler
    {
        // A document set has no permissions of its own to clone here: the request goes on down the chain.
        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            return Successor.HandleRequest(cloneAccountPermissionContext);
        }
    }
}
