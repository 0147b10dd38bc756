/*
 * Director for list and document library nodes that picks a single builder step to fill the child
 * list, chosen by the tree type in the context.
 */
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    /// <summary>
    /// 列表节点子树节点指导者
    /// </summary>
    internal class ListNodeChildTreeNodeDirector : NodeChildTreeNodeDirector
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="getChildTreeNodeContext"></param>
        public ListNodeChildTreeNodeDirector(GetChildTreeNodeContext getChildTreeNodeContext) : base(getChildTreeNodeContext) { }

        /// <summary>
        /// 构建子树节点列表
        /// </summary>
        /// <returns></returns>
        public override List<TreeNode> BuildChildTreeNodes()
        {

            // Column-and-view trees show the two permission-setting nodes under a list instead of
            // its contents.
            if (GetChildTreeNodeContext.TreeType == TreeType.ColumnAndViewMode)
            {
                NodeChildTreeNodeBuilder.BuildCVPSettingsTreeNode();
            }
            else
            {
                // Other tree types list first-level folders and items, which needs the context's
                // node type to be List or DocumentLib so that the builder has a FolderEntity.
                NodeChildTreeNodeBuilder.BuildListFirstLevelFolderTreeNode();
            }

            // The builder's own list is returned, not a copy.
            return NodeChildTreeNodeBuilder.ChildTreeNodes;
        }
    }
}
