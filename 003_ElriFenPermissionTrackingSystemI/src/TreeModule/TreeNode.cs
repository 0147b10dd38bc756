/*
 * Node of the scope tree with lower-case properties for ids, label, type, flags and URL zone. The
 * constructor starts children as an empty list, so a leaf has no null children unless a caller
 * assigns one.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.TreeModule
{
    public class TreeNode
    {
        public TreeNode()
        {
            this.children = new List<TreeNode>();
        }

        public string id { get; set; }
        public string listId { get; set; }
        public string webId { get; set; }
        public string siteId { get; set; }
        public string label { get; set; }
        public string type { get; set; }
        public bool hasUniquePermission { get; set; }
        public bool isRootWeb { get; set; }
        public string urlZone { get; set; }
        public List<TreeNode> children { get; set; }
    }
}
