/*
 * Builds the import handler chain on each call and returns its head, linking web, list, folder,
 * document set and item handlers in that order. A request enters at the web handler. Each handler
 * either handles the scope type it recognises or forwards the request to its Successor, so this
 * order fixes which handler gets the first chance at a row.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    /// <summary>
    /// Defines the ImportPermissionSetHandlerChainGenerator.
    /// </summary>
    internal static class ImportPermissionSetHandlerChainGenerator
    {
        #region Methods

        /// <summary>
        /// Generates the import permission set handler.
        /// </summary>
        /// <returns>Returns a IImportPermissionSetHandler instance.</returns>
        public static IImportPermissionSetHandler GenerateImportPermissionSetHandler()
        {
            IImportPermissionSetHandler webImportPermissionSetHandler = new WebImportPermissionSetHandler();
            IImportPermissionSetHandler listImportPermissionSetHandler = new ListImportPermissionSetHandler();
            IImportPermissionSetHandler folderImportPermissionSetHandler = new FolderImportPermissionSetHandler();
            IImportPermissionSetHandler documentSetImportPermissionSetHandler = new DocumentSetImportPermissionSetHandler();
            IImportPermissionSetHandler itemImportPermissionSetHandler = new ItemImportPermissionSetHandler();

            webImportPermissionSetHandler.Successor = listImportPermissionSetHandler;
            listImportPermissionSetHandler.Successor = folderImportPermissionSetHandler;
            folderImportPermissionSetHandler.Successor = documentSetImportPermissionSetHandler;
            // The item handler's Successor is left unset, which makes it the tail of the chain.
            documentSetImportPermissionSetHandler.Successor = itemImportPermissionSetHandler;
            return webImportPermissionSetHandler;
        }

        #endregion
    }
}
