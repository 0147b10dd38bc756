/*
 * Chooses which builder steps produce the children of a web node, based on the tree type in the
 * context. A Scope tree gets all subsites plus the next level of lists. A User tree gets the next
 * level of webs and lists. A Group tree gets people and groups plus the next level of webs. Any
 * other tree type gets the CVP settings node plus the next level of webs and lists. The result is
 * whatever the builder has collected in ChildTreeNodes.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    /// <summary>
    /// 创建一个构造子集节点信息的指挥者
    /// </summary>
    class WebNodeChildTreeNodeDirector : NodeChildTreeNodeDirector
    {
        public WebNodeChildTreeNodeDirector(GetChildTreeNodeContext getChildTreeNodeContext)
            : base(getChildTreeNodeContext)
        { 
        }

        /// <summary>
        /// 真正构造子集节点信息，调用具体构造方法实现，提供统一接口
        /// </summary>
        /// <returns></returns>
        public override List<TreeNode> BuildChildTreeNodes()
        {
            // Scope trees use the all-subsites step instead of the next-level-webs step that the
            // other tree types use.
            if (GetChildTreeNodeContext.TreeType == TreeType.Scope)
            {
                NodeChildTreeNodeBuilder.BuildAllSubSitesChildTreeNode();
                NodeChildTreeNodeBuilder.BuildNextLevelSubListsTreeNode();
            }
            else if (GetChildTreeNodeContext.TreeType == TreeType.User)
            {
                NodeChildTreeNodeBuilder.BuildNextLevelSubWebsTreeNode();
                NodeChildTreeNodeBuilder.BuildNextLevelSubListsTreeNode();
            }else if (GetChildTreeNodeContext.TreeType == TreeType.Group)
            {
                NodeChildTreeNodeBuilder.BuildPeopleAndGroupsTreeNode();
                NodeChildTreeNodeBuilder.BuildNextLevelSubWebsTreeNode();
            }
            else
            {
                NodeChildTreeNodeBuilder.BuildCVPSettingsTreeNode();
                NodeChildTreeNodeBuilder.BuildNextLevelSubWebsTreeNode();
                NodeChildTreeNodeBuilder.BuildNextLevelSubListsTreeNode();
            }
            return NodeChildTreeNodeBuilder.ChildTreeNodes;
        }
    }
}
