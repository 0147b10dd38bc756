/*
 * Builder whose Build steps each cover one kind of child node: web application sub webs, sub
 * sites, sub webs, lists, first-level folders, CVP settings, or people and groups. The result is
 * read from ChildTreeNodes.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    interface INodeChildTreeNodeBuilder
    {
        List<TreeNode> ChildTreeNodes { get; }
        void BuildWebApplicationSubWebsTreeNode();
        void BuildAllSubSitesChildTreeNode();
        void BuildNextLevelSubWebsTreeNode();
        void BuildNextLevelSubListsTreeNode();
        void BuildListFirstLevelFolderTreeNode();
        void BuildCVPSettingsTreeNode();
        void BuildPeopleAndGroupsTreeNode();
    }
}
