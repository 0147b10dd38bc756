/*
 * Returns the children of a tree node. It wraps the node, the tree type and the configured child
 * limit in a GetChildTreeNodeContext and passes it to a freshly generated handler chain, returning
 * that chain's result as is.
 */
using System.Collections.Generic;
using ElriFen.Core.Aop.ProxyFactory;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using WebApplicationRow = ElriFen.PermissionTracking.SystemInterface.DataGridModule.WebApplicationRow;
using ElriFen.SharePoint.Aop.WrapAttribute;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    public class TreeManager : ITreeManager
    {
        /// <summary>
        /// Set once in the constructor and copied into every context that GetChildrenNodes builds.
        /// </summary>
        private int MaxChildrenCount { get; set; }

        public TreeManager(int maxChildrenCount)
        {
            this.MaxChildrenCount = maxChildrenCount;
        }

        [LogExceptionAttribute]
        [NotThrowExceptionAttribute]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public List<TreeNode> GetChildrenNodes(TreeNode treeNode, TreeType treeType)
        {
            var getChildTreeNodeContextForPrincipalSearch = new GetChildTreeNodeContext(treeNode, treeType, MaxChildrenCount);
           return GetChildTreeNodeHandlerChainGenerator.GenerateGetChildTreeNodeHandler().HandleRequest(getChildTreeNodeContextForPrincipalSearch);
        }

    }
}
