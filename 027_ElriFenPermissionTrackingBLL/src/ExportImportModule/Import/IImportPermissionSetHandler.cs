/*
 * Import chain link: HandleRequest returns a string, and Successor names the next handler.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    interface IImportPermissionSetHandler
    {
        string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext);
        IImportPermissionSetHandler Successor { get; set; }
    }
}
