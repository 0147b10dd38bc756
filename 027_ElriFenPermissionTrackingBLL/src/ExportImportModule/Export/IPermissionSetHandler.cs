/*
 * Export chain link: HandleRequest returns a ScopePermissionPersistance for the context, or defers
 * to Successor.
 */
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    interface IPermissionSetHandler
    {
        ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext);
        IPermissionSetHandler Successor { get; set; }
    }
}
