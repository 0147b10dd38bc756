/*
 * Tree handler for the All node type. It lists the next level of sub webs under the context's web
 * as SubSite nodes, carrying ids, title, unique-permission flag and URL zone. It passes the capped
 * sequence to VerifyMaxCountAndUpdateNodes. Other node types go to the successor.
 */
namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.BLL.WebModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;

    /// <summary>
    /// Defines the AllSubWebGetChildTreeNodeHandler.
    /// </summary>
    internal class AllSubWebGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="getChildTreeNodeContext">A GetChildTreeNodeContext instance.</param>
        /// <returns>A list of TreeNode.</returns>
        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.All)
            {
                WebEntity webEntity = new WebEntity(getChildTreeNodeContext.SiteId, getChildTreeNodeContext.WebId, getChildTreeNodeContext.UrlZone);
                IEnumerable<SPWeb> subWebs = webEntity.GetNextLevelSubWebs().Cast<SPWeb>();
                // One node more than MaxChildrenCount is taken, for example 51 when the maximum is
                // 50, so an overflow past the limit can be detected.
                IEnumerable<TreeNode> subTreeNodes = subWebs.Select(web => new TreeNode
                    {
                        id = web.ID.ToString(),
                        label = web.Title,
                        type = TreeNodeType.SubSite.ToString(),
                        webId = web.ID.ToString(),
                        siteId = web.Site.ID.ToString(),
                        hasUniquePermission = web.HasUniqueRoleAssignments,
                        urlZone = getChildTreeNodeContext.UrlZone.ToString()
                    }).Take(getChildTreeNodeContext.MaxChildrenCount + 1);

                // The query is lazy, so each SPWeb's title and permission flag are read only when
                // VerifyMaxCountAndUpdateNodes enumerates the nodes.
                return this.VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, subTreeNodes);
            }

            return this.Successor.HandleRequest(getChildTreeNodeContext);
        }
    }
}
