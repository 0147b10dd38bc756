/*
 * Base for a chain of handlers that build the child nodes of a scope tree. Each subclass either
 * answers for its own node type or passes the request to Successor. The shared helper marks
 * truncation: when the list holds exactly one node more than the context's maximum, that extra
 * node is replaced by a placeholder.
 */
namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using Microsoft.SharePoint.Administration;

    internal abstract class GetChildTreeNodeHandler : IGetChildTreeNodeHandler
    {
        /// <summary>
        /// Verify the floder' node count and update the last node.
        /// </summary>
        /// <param name="getChildTreeNodeContext">The get child tree node context.</param>
        /// <param name="treeNodes">The tree nodes.</param>
        /// <returns>
        /// The List&lt;TreeNode&gt; instance.
        /// </returns>
        protected List<TreeNode> VerifyMaxCountAndUpdateNodes(GetChildTreeNodeContext getChildTreeNodeContext, IEnumerable<TreeNode> treeNodes)
        {
            List<TreeNode> list = treeNodes.ToList<TreeNode>();
            // Example: with MaxChildrenCount 50 and 51 nodes, index 50 becomes the placeholder
            // labelled with 50. With 50 or 52 nodes, the list comes back unchanged.
            if (list.Count == (getChildTreeNodeContext.MaxChildrenCount + 1))
            {
                // The placeholder gets a fresh unique id prefixed with ref and empty site and web
                // ids, so it refers to no real scope.
                list[getChildTreeNodeContext.MaxChildrenCount] = new TreeNode { id = string.Format("ref{0}", Guid.NewGuid()), label = string.Format(Resources.DomainResource.ScopeTree_MoreThanMaxCountLabel, getChildTreeNodeContext.MaxChildrenCount), siteId = Guid.Empty.ToString(), webId = Guid.Empty.ToString(), urlZone = SPUrlZone.Default.ToString(), hasUniquePermission = false, type = TreeNodeType.MoreThanMaxCount.ToString() };
            }
            return list;
        }

        public IGetChildTreeNodeHandler Successor { get; set; }

        public abstract List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext);
    }
}
