/*
 * One link in a chain of handlers that build child tree nodes. Custom list and document library
 * nodes are handled here: a ListNodeChildTreeNodeDirector builds their children, and the result
 * goes through VerifyMaxCountAndUpdateNodes before it is returned. Every other node type is passed
 * unchanged to Successor.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    /// <summary>
    /// 获取List子结点处理者
    /// </summary>
    class ListGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        /// <summary>
        /// 处理请求方法
        /// </summary>
        /// <param name="getChildTreeNodeContext">Context</param>
        /// <returns>返回TreeNodes集合</returns>
        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.CustomList || getChildTreeNodeContext.TreeNodeType == TreeNodeType.DocumentLibrary)
            {
                INodeChildTreeNodeDirector nodeChildTreeNodeDirector = new ListNodeChildTreeNodeDirector(getChildTreeNodeContext);
                
                return VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, nodeChildTreeNodeDirector.BuildChildTreeNodes());
            }
            // Any other node type goes to the next handler, so a Successor must be set unless this
            // handler is last in the chain.
            return Successor.HandleRequest(getChildTreeNodeContext);
        }
    }
}
