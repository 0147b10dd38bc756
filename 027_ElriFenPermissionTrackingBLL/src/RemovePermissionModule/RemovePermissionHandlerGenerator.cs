/*
 * Builds a fresh chain of remove-permission handlers linked web, then list, then folder, then
 * item, and returns the web handler at its head; the item handler gets no successor here.
 */
namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    internal static class RemovePermissionHandlerGenerator
    {
        public static IRemovePermissionHandler GenerateRemovePermissionHandler()
        {
            WebRemovePermissionHandler webRemovePermissionHandler = new WebRemovePermissionHandler();
            ListRemovePermssionHandler listRemovePermssionHandler = new ListRemovePermssionHandler();
            FolderRemovePermissionHandler folderRemovePermissionHandler = new FolderRemovePermissionHandler();
            ItemRemovePermissionHandler itemRemovePermissionHandler = new ItemRemovePermissionHandler();
            // Each Seccsessor assignment points a handler at the next one, which fixes the order
            // in which a request is offered down the chain.
            webRemovePermissionHandler.Seccsessor = listRemovePermssionHandler;
            listRemovePermssionHandler.Seccsessor = folderRemovePermissionHandler;
            folderRemovePermissionHandler.Seccsessor = itemRemovePermissionHandler;
            return webRemovePermissionHandler;
        }
    }
}
