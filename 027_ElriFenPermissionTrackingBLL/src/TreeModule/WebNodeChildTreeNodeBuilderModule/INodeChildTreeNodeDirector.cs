/*
 * Director side of the builder pattern: one call returns the finished list of child tree nodes.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    interface INodeChildTreeNodeDirector
    {
        List<TreeNode> BuildChildTreeNodes();
    }
}
