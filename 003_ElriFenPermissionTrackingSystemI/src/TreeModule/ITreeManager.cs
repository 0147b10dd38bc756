/*
 * Defines tree expansion: GetChildrenNodes takes a node and a TreeType and returns its child
 * nodes. TreeNodeType gives every node kind an explicit integer, and both enums add extra names
 * for existing members; an alias shares its member's value, so a switch cannot list both as cases
 * and ToString of such a value may return either name.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.SystemInterface.TreeModule
{
   public interface ITreeManager
    {
       List<TreeNode> GetChildrenNodes(TreeNode treeNode, TreeType treeType);
    }

    public enum TreeNodeType
    {
        /// <summary>
        /// Explicit values keep each member's number fixed even if members are reordered.
        /// </summary>
        Farm=0,
        WebApplication=1,
        SiteCollection=2,
        Web=3,
        AllSubSites=4,
        List=5,
        Library=6,
        Folder=7,
        DocumentSet=8,
        Item=9,
        Text=10,
        CVPColumnSetting=11,
        CVPViewSetting=12,
        AllUsers=13,
        SharePointGroups=14,
        DomainGroups=15,
        SharePointGroup=16,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Site = SiteCollection,
        SubSite = Web,
        CustomList = List,
        DocumentLibrary = Library,
        DocumentLib = Library,
        DocumentSetFolder = DocumentSet,
        SharepointGroup = SharePointGroup,
        SharepointGroups = SharePointGroups,
        Users = AllUsers,
        AllSubWebs = AllSubSites,
        // The node of all sub-sites (NodeChildTreeNodeBuilder writes AllSubWebs, AllSubWebGetChildTreeNodeHandler reads All).
        All = AllSubSites,
        /// <summary>
        /// Values from 18 on cover title, filter, PAG and export node kinds.
        /// </summary>
        MoreThanMaxCount = 18,
        WebApplicationTitle = 19,
        WebAppUrlZone = 20,
        SubWebTitle = 21,
        ListTitle = 22,
        DocumentLibraryTitle = 23,
        FolderTitle = 24,
        TitleFilterListItem = 25,
        TitleFilterFolderItem = 26,
        AllUserTitle = 27,
        SharePointGroupsTitle = 28,
        SharePointGroupChildNode = 29,
        DomainGroupChildNode = 30,
        PAGAllUsers = 31,
        PAGSharePointGroups = 32,
        PAGDomainGroups = 33,
        /// <summary>
        /// Alias placed among the later members yet worth 11, like CVPColumnSetting.
        /// </summary>
        CVPColumn = CVPColumnSetting,
        CVPView = CVPViewSetting,
        SiteExportAllUsersNodeType = 34,
        GroupExportAllGroupsNodeType = 35,
        GroupExportAllMembersNodeType = 36,
        DomainGroupExportNodeType = 37,
    }

   /// <summary>
   /// Members take implicit values 0 to 3 in order, so the aliases below map Scope to 0, User to 1,
   /// ColumnAndViewMode to 2 and Group to 3.
   /// </summary>
   public enum TreeType
   {
       Management,
       Search,
       ColumnViewPermission,
       PeopleAndGroups,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Scope = Management,
        User = Search,
        Group = PeopleAndGroups,
        ColumnAndViewMode = ColumnViewPermission,
    }
}
