/*
 * Produces the children of a web application node in the tree: BuildChildTreeNodes has the builder
 * create the sub-web nodes, then returns the builder's ChildTreeNodes list. The context goes to
 * the base director, and NodeChildTreeNodeBuilder is not declared here.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    /// <summary>
    /// WebApplication节点构建导演类
    /// </summary>
    internal class WebApplicationNodeChildTreeNodeDirector : NodeChildTreeNodeDirector
    {
        #region 构造器
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="getChildTreeNodeContext">获取子树形节点上下文</param>
        public WebApplicationNodeChildTreeNodeDirector(GetChildTreeNodeContext getChildTreeNodeContext)
            : base(getChildTreeNodeContext)
        {
        }
        #endregion

        #region BuildChildTreeNodes(构建子树形节点集合)
        /// <summary>
        /// 构建子树形节点集合
        /// </summary>
        /// <returns>子树形节点集合</returns>
        public override List<TreeNode> BuildChildTreeNodes()
        {
            // This must run before the list is read, since this method only returns ChildTreeNodes
            // and never fills it itself.
            NodeChildTreeNodeBuilder.BuildWebApplicationSubWebsTreeNode();
            return NodeChildTreeNodeBuilder.ChildTreeNodes;
        }
        #endregion
    }
}
