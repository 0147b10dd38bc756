/*
 * Handles child-node requests for web application tree nodes. It builds the children with a
 * WebApplicationNodeChildTreeNodeDirector and passes them through VerifyMaxCountAndUpdateNodes,
 * while any other node type goes to the next handler in the chain.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    using WebNodeChildTreeNodeBuilderModule;

    internal class WebApplicationGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.WebApplication)
            {
                var director = new WebApplicationNodeChildTreeNodeDirector(getChildTreeNodeContext);
                return VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, director.BuildChildTreeNodes());
            }
            else
            {
                return Successor.HandleRequest(getChildTreeNodeContext);
            }
        }
    }
}
