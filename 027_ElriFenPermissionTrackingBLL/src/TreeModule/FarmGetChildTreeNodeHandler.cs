/*
 * Supplies the children of a farm node in a tree: the farm's web applications become tree nodes
 * carrying their ID, name and type, capped by the request's child limit. Requests for other node
 * types go to Successor.
 */
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.BLL.FarmModule;
using ElriFen.PermissionTracking.SystemInterface.FarmModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    internal class FarmGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        private IFarmManager FarmManager { get; set; }
        
        public FarmGetChildTreeNodeHandler()
        {
            FarmManager = new FarmManager();
        }

        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.Farm)
            {
                // Taking MaxChildrenCount + 1 lets VerifyMaxCountAndUpdateNodes see whether more
                // than the limit exist; e.g. a limit of 50 passes at most 51 nodes. The query is
                // lazy and runs only when enumerated.
                var treeNodes = FarmManager.GetAllWebApplications().Cast<Microsoft.SharePoint.Administration.SPWebApplication>().Select(
                    webApplication => new TreeNode
                    {
                        id = webApplication.Id.ToString(),
                        label = webApplication.Name,
                        type = TreeNodeType.WebApplication.ToString()
                    }).Take(getChildTreeNodeContext.MaxChildrenCount + 1);
                return VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, treeNodes);
            }
            return Successor.HandleRequest(getChildTreeNodeContext);
        }
    }
}
