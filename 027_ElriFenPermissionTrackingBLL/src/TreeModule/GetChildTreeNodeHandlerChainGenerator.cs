/*
 * Builds the chain of responsibility that fetches child tree nodes, running from farm through web
 * application, web, all sub-webs, list and folder to SharePoint groups. Each handler is linked to
 * the next through its Successor property, so the order of these assignments is the order in which
 * handlers are tried. Callers get only the farm handler at the head of the chain. The SharePoint
 * groups handler at the end is given no successor here.
 */
namespace ElriFen.PermissionTracking.BLL.TreeModule {
    internal static class GetChildTreeNodeHandlerChainGenerator {
        public static IGetChildTreeNodeHandler GenerateGetChildTreeNodeHandler() {
            IGetChildTreeNodeHandler farmGetChildTreeNodeHandler = new FarmGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler webApplicationGetChildTreeNodeHandler = new WebApplicationGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler webGetChildTreeNodeHandler = new WebGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler allSubWebGetChildTreeNodeHandler = new AllSubWebGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler listGetChildTreeNodeHandler = new ListGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler folderGetChildTreeNodeHandler = new FolderGetChildTreeNodeHandler();
            IGetChildTreeNodeHandler sharePointGroupsGetChildTreeNodeHandler = new SharePointGroupsGetChildTreeNodeHandler();

            farmGetChildTreeNodeHandler.Successor = webApplicationGetChildTreeNodeHandler;
            webApplicationGetChildTreeNodeHandler.Successor = webGetChildTreeNodeHandler;
            webGetChildTreeNodeHandler.Successor = allSubWebGetChildTreeNodeHandler;
            allSubWebGetChildTreeNodeHandler.Successor = listGetChildTreeNodeHandler;
            listGetChildTreeNodeHandler.Successor = folderGetChildTreeNodeHandler;
            folderGetChildTreeNodeHandler.Successor = sharePointGroupsGetChildTreeNodeHandler;
            // Returning the head means the later handlers are reached only through the Successor
            // links.
            return farmGetChildTreeNodeHandler;
        }
    }
}
