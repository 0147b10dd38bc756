/*
 * Builds the chain of export handlers and returns its head. A request starts at the web handler
 * and moves on through list, folder, document set and item, in that order, until a handler claims
 * it.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    internal static class PermissionSetHandlerChainGenerator
    {
        public static IPermissionSetHandler GeneratePermissionSetHandler()
        {
            IPermissionSetHandler webPermissionSetHandler = new WebPermissionSetHandler();
            IPermissionSetHandler listPermissionSetHandler = new ListPermissionSetHandler();
            IPermissionSetHandler folderPermissionSetHandler = new FolderPermissionSetHandler();
            IPermissionSetHandler documentSetPermissionSetHandler = new DocumentSetPermissionSetHandler();
            IPermissionSetHandler itemPermissionSetHandler = new ItemPermissionSetHandler();
            // The item handler is given no successor here, so it is the end of the chain.
            webPermissionSetHandler.Successor = listPermissionSetHandler;
            listPermissionSetHandler.Successor = folderPermissionSetHandler;
            folderPermissionSetHandler.Successor = documentSetPermissionSetHandler;
            documentSetPermissionSetHandler.Successor = itemPermissionSetHandler;
            return webPermissionSetHandler;
        }
    }
}
