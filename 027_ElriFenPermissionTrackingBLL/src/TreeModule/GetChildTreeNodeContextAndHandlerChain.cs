/*
 * Turns a client tree node into a typed request context and serves it through a chain of handlers.
 * The context parses the node's type, ids and URL zone, and keeps the tree type and the maximum
 * child count. The folder handler shown here accepts folder nodes only. It lists the folder's
 * child folders as tree nodes and passes any other node type to its successor, or returns null
 * when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.BLL.FolderModule;

namespace ElriFen.PermissionTracking.BLL.TreeModule
{
    class GetChildTreeNodeContext
    {
        public TreeNodeType TreeNodeType {get; private set;}

        public TreeType TreeType { get; private set; }
        
        /// <summary>
        /// Corresponding Id of TreeNode
        /// </summary>
        public Guid Id {get; private set;}

        /// <summary>
        /// Id of web which tree node belongs to
        /// </summary>
        public Guid WebId { get; private set; }

        public Guid SiteId {get; private set;}

        public SPUrlZone UrlZone {get; private set;}

        /// <summary>
        /// This is the cap on child nodes returned for one request.
        /// </summary>
        public int MaxChildrenCount { get; private set; }

        #region constructor

        public GetChildTreeNodeContext(
            TreeNode treeNode,
            TreeType treeType,
            int maxChildrenCount)
        {
            //get tree node type.
            TreeNodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), treeNode.type);

            //parse site guid
            SiteId = string.IsNullOrEmpty(treeNode.siteId) ? Guid.Empty : new Guid(treeNode.siteId);

            // An empty site or web id becomes Guid.Empty, but a non-empty id that is not a valid
            // Guid still throws.
            WebId = string.IsNullOrEmpty(treeNode.webId) ? Guid.Empty : new Guid(treeNode.webId);

            try
            {
                // Unlike the site and web ids, a node id that is not a valid Guid, or is null,
                // quietly becomes Guid.Empty.
                Id = new Guid(treeNode.id);
            }
            catch 
            {
                Id = Guid.Empty;
            }
            
            //parse the url zone
            UrlZone = string.IsNullOrEmpty(treeNode.urlZone) ? SPUrlZone.Default : (SPUrlZone)Enum.Parse(typeof(SPUrlZone), treeNode.urlZone);

            MaxChildrenCount = maxChildrenCount;

            TreeType = treeType;
        }
        #endregion
    }

    #region Handlers

    /// <summary>
    /// Handler to handle request of getting the folder tree node.
    /// </summary>
    class FolderGetChildTreeNodeHandler : GetChildTreeNodeHandler
    {
        #region IGetChildTreeNodeHandler Members

        public override List<TreeNode> HandleRequest(GetChildTreeNodeContext getChildTreeNodeContext)
        {
            if (getChildTreeNodeContext.TreeNodeType == TreeNodeType.Folder)
            {
                // The list id is passed as Guid.Empty. Only the site, web, folder id and zone come
                // from the node.
                FolderEntity entity = new FolderEntity(
                    getChildTreeNodeContext.SiteId,
                    getChildTreeNodeContext.WebId,
                    Guid.Empty,
                    getChildTreeNodeContext.Id,
                    getChildTreeNodeContext.UrlZone);
                IEnumerable<TreeNode> treeNodes = entity.GetChildFolders().Cast<FolderInfo>().Select(folderInfo =>
                        new TreeNode(){
                            id = folderInfo.Id.ToString(),
                            label = folderInfo.Name,
                            type = folderInfo.FType == FolderType.Folder ? TreeNodeType.Folder.ToString() : TreeNodeType.DocumentSetFolder.ToString(),
                            listId = folderInfo.ListId.ToString(),
                            webId = folderInfo.WebId.ToString(),
                            siteId = folderInfo.SiteId.ToString(),
                            hasUniquePermission = folderInfo.HasUniquePermission,
                            urlZone = getChildTreeNodeContext.UrlZone.ToString(),
                        }).Take(getChildTreeNodeContext.MaxChildrenCount + 1);

                return VerifyMaxCountAndUpdateNodes(getChildTreeNodeContext, treeNodes);
            }
            
            // If no handler accepts the node type, the end of the chain returns null, not an empty
            // list.
            return this.Successor == null ? null : this.Successor.HandleRequest(getChildTreeNodeContext);
        }
        #endregion
    }

    #endregion
}
