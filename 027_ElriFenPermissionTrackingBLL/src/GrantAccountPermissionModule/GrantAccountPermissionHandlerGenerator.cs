/*
 * Builds the chain of grant-permission handlers and returns its head. A request is tried by the
 * web, list, folder and item handlers, in that order, until one of them accepts it.
 */
namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal static class GrantAccountPermissionHandlerGenerator
    {
        public static IGrantAccountPermissionHandler GenerateGrantAccountPermissionHandler()
        {
            IGrantAccountPermissionHandler webGrantAccountPermissionHandler = new WebGrantAccountPermissionHandler();
            IGrantAccountPermissionHandler listGrantAccountPermissionHandler = new ListGrantAccountPermissionHandler();
            IGrantAccountPermissionHandler folderGrantAccountPermissionHandler = new FolderGrantAccountPermissionHandler();
            IGrantAccountPermissionHandler itemGrantAccountPermissionHandler = new ItemGrantAccountPermissionHandler();
            // The item handler gets no successor here, so it is the last handler tried.
            webGrantAccountPermissionHandler.Successor = listGrantAccountPermissionHandler;
            listGrantAccountPermissionHandler.Successor = folderGrantAccountPermissionHandler;
            folderGrantAccountPermissionHandler.Successor = itemGrantAccountPermissionHandler;
            return webGrantAccountPermissionHandler;
        }
    }
}
