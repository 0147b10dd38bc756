using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.SystemInterface.TreeModule
{
   public interface ITreeManager
    {
       List<TreeNode> GetChildrenNodes(TreeNode treeNode, TreeType treeType);
    }

    /// <summary>
    /// Explicit values let these types be stored or sent as plain numbers, so existing numbers must
    /// not be reassigned.
    /// </summary>
    public enum TreeNodeType
    {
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
        SharePointGroup=16
    }

   /// <summary>
   /// The same nodes are expanded differently depending on which page builds the tree.
   /// </summary>
   public enum TreeType
   {
       Management,
       Search,
       ColumnViewPermission,
       PeopleAndGroups
   }
}
