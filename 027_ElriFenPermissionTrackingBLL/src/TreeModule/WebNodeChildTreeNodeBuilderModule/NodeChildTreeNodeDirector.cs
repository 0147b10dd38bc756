/*
 * Base of the directors that decide, for each node kind, which NodeChildTreeNodeBuilder steps run
 * to produce a node's children. The constructor keeps the request context and creates one builder
 * from it. Each subclass calls builder steps in BuildChildTreeNodes and returns the builder's
 * accumulated list.
 */
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    /// <summary>
    /// 页节点子树节点指导者
    /// </summary>
    internal abstract class NodeChildTreeNodeDirector : INodeChildTreeNodeDirector
    {
        /// <summary>
        /// 构建子树节点列表
        /// </summary>
        /// <returns></returns>
        public abstract List<TreeNode> BuildChildTreeNodes();

        /// <summary>
        /// 节点子树节点构建者
        /// </summary>
        protected INodeChildTreeNodeBuilder NodeChildTreeNodeBuilder
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取子树节点上下文
        /// </summary>
        protected GetChildTreeNodeContext GetChildTreeNodeContext
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="getChildTreeNodeContext"></param>
        protected NodeChildTreeNodeDirector(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            GetChildTreeNodeContext = getChildTreeNodeContext;
            // Arguments follow the builder's order: site, web, object ID, zone, then max count.
            // The node type decides which data source the builder creates, and so limits which
            // steps a subclass may call.
            NodeChildTreeNodeBuilder = new NodeChildTreeNodeBuilder(getChildTreeNodeContext.TreeNodeType, getChildTreeNodeContext.SiteId, getChildTreeNodeContext.WebId, getChildTreeNodeContext.Id, getChildTreeNodeContext.UrlZone, getChildTreeNodeContext.MaxChildrenCount);
        }
    }
}
