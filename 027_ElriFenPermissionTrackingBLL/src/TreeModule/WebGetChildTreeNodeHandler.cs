/*
 * Handles child-node requests for web nodes. A director builds the web's children, which then go
 * through the base class's max-count check. Requests for any other node type go to the successor.
 */
namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule;

    internal class WebGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.Web)
            {
                INodeChildTreeNodeDirector nodeChildTreeNodeDirector = new WebNodeChildTreeNodeDirector(getChildTreeNodeContext);
                return base.VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, nodeChildTreeNodeDirector.BuildChildTreeNodes());
            }
            return base.Successor.HandleRequest(getChildTreeNodeContext);
        }
    }
}
