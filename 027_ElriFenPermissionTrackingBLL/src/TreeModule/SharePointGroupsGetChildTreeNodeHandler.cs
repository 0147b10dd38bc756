/*
 * Answers tree requests for a SharePointGroups node by listing the web's associated groups as
 * child nodes. Requests of any other node type are passed to Successor, or get null when there is
 * none.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    /// <summary>
    ///   Sharepoint Groups( Child Nodes: Sharepoint Group)
    /// </summary>
    internal class SharePointGroupsGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        #region Overrides of GetChildTreeNodeHandler

        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.SharePointGroups)
            {
                IList<TreeNode> treeNodes = new List<TreeNode>();
                using (var site = new SPSite(getChildTreeNodeContext.SiteId, getChildTreeNodeContext.UrlZone))
                {
                    using (var web = site.OpenWeb(getChildTreeNodeContext.WebId))
                    {
                        // A group that appears more than once in AssociatedGroups gets only one
                        // node; the group ID is the key.
                        var ids = new HashSet<int>();
                        foreach (SPGroup spGroup in web.AssociatedGroups)
                        {
                            if (!ids.Contains(spGroup.ID))
                            {
                                // The id is "groups", then the web ID as 32 hex digits with no
                                // hyphens, an underscore and the group ID. For example, group 5
                                // ends in "_5". Group nodes always report no unique permissions.
                                treeNodes.Add(new TreeNode
                                {
                                    id = string.Format("groups{0}_{1}", web.ID.ToString("N"), spGroup.ID),
                                    siteId = site.ID.ToString(),
                                    webId = web.ID.ToString(),
                                    label = spGroup.Name,
                                    hasUniquePermission = false,
                                    urlZone = getChildTreeNodeContext.UrlZone.ToString(),
                                    isRootWeb = web.IsRootWeb,
                                    type = TreeNodeType.SharePointGroup.ToString()
                                });
                                ids.Add(spGroup.ID);
                            }
                        }
                    }
                }

                // Every associated group is read, but at most MaxChildrenCount + 1 nodes are
                // passed on. For example, a limit of 50 passes up to 51 nodes.
                return VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, treeNodes.Take(getChildTreeNodeContext.MaxChildrenCount+1));
            }

            // Non-matching requests continue down the chain. When there is no successor, the
            // result is null rather than an empty list.
            if (Successor != null)
            {
                return Successor.HandleRequest(getChildTreeNodeContext);
            }

            return null;
        }

        #endregion
    }
}
