/*
 * Chain link that returns the child TreeNodes for a context, with Successor naming the next
 * handler to try.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    interface IGetChildTreeNodeHandler
    {
        List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext);
        IGetChildTreeNodeHandler Successor { get; set; }
    }
}
