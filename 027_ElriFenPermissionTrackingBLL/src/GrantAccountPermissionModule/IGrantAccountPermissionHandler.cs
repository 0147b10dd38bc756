using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    /// <summary>
    /// Chain of handlers for granting permissions; the result is a string.
    /// </summary>
    interface IGrantAccountPermissionHandler
    {
        string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext);
        /// <summary>
        /// Next handler in the grant chain.
        /// </summary>
        IGrantAccountPermissionHandler Successor { get; set; }
    }
}
