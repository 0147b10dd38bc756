/*
 * Produces child TreeNode lists for a permission scope tree: site collections of a web
 * application, sub webs, lists, first-level folders and items, and fixed placeholder nodes for all
 * sub sites, column and view permissions, and people and groups. The constructor stores the node's
 * identifiers and creates only the data source its node type needs. Each Build method appends to
 * ChildTreeNodes, so nodes accumulate in the order the methods are called, and directors choose
 * which to call. Enumerated children are capped at MaxChildrenCount plus one, so a list longer
 * than MaxChildrenCount shows that more children exist than are displayed.
 */
using ElriFen.PermissionTracking.BLL.FolderModule;
using ElriFen.PermissionTracking.BLL.WebApplicationModule;
using ElriFen.PermissionTracking.BLL.WebModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.SystemInterface.WebApplicationModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElriFen.PermissionTracking.BLL.TreeModule.WebNodeChildTreeNodeBuilderModule
{
    /// <summary>
    /// 节点子树节点构建
    /// </summary>
    internal class NodeChildTreeNodeBuilder : INodeChildTreeNodeBuilder
    {
        /// <summary>
        /// 字树节点列表
        /// </summary>
        public List<TreeNode> ChildTreeNodes
        {
            // Created empty in the constructor; every Build method in this class only appends to
            // it.
            get;
            private set;
        }

        /// <summary>
        /// 在web程序管理器
        /// </summary>
        private IWebApplicationManager WebApplicationManager
        {
            // Set only for WebApplication nodes, and read only by
            // BuildWebApplicationSubWebsTreeNode.
            get;
            set;
        }

        /// <summary>
        /// 在web站点实体
        /// </summary>
        private WebEntity WebEntity
        {
            // Set only for Web nodes; the sub web, sub list and people and groups steps read it.
            get;
            set;
        }

        /// <summary>
        /// 在文件夹实体
        /// </summary>
        private FolderEntity FolderEntity
        {
            // Set only for List and DocumentLib nodes; the first-level folder step reads it.
            get;
            set;
        }

        /// <summary>
        /// 节点类型
        /// </summary>
        private TreeNodeType TreeNodeType
        {
            get;
            set;
        }

        /// <summary>
        /// 站点ID
        /// </summary>
        private Guid SiteId
        {
            get;
            set;
        }

        /// <summary>
        /// 站点的ID
        /// </summary>
        private Guid WebId
        {
            get;
            set;
        }

        /// <summary>
        /// 对象ID
        /// </summary>
        private Guid Id
        {
            // For web application nodes this is passed to the site collection lookup, for list
            // nodes it is the third FolderEntity argument, and the placeholder steps use it in
            // node ids.
            get;
            set;
        }

        /// <summary>
        /// 站点区域
        /// </summary>
        private SPUrlZone Zone
        {
            get;
            set;
        }

        /// <summary>
        /// 最大节点数
        /// </summary>
        private int MaxChildrenCount
        {
            // Each enumerating step takes one more child than this value.
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="treeNodeType"></param>
        /// <param name="webId"></param>
        /// <param name="zone"></param>
        /// <param name="siteId"></param>
        /// <param name="id"></param>
        /// <param name="maxChildCount"></param>
        public NodeChildTreeNodeBuilder(TreeNodeType treeNodeType, Guid siteId, Guid webId, Guid id, SPUrlZone zone, int maxChildCount)
        {
            TreeNodeType = treeNodeType;
            SiteId = siteId;
            WebId = webId;
            Id = id;
            Zone = zone;
            MaxChildrenCount = maxChildCount;
            ChildTreeNodes = new List<TreeNode>();

            // Each check creates a source only for its own node types, so every other source
            // property stays null and a Build step that reads one of them throws
            // NullReferenceException.
            if (TreeNodeType == TreeNodeType.WebApplication)
            {
                WebApplicationManager = new WebApplicationManager();
            }
            if (TreeNodeType == TreeNodeType.Web)
            {
                WebEntity = new WebEntity(SiteId, WebId, Zone);
            }
            if (TreeNodeType == TreeNodeType.List || TreeNodeType == TreeNodeType.DocumentLib)
            {
                FolderEntity = new FolderEntity(SiteId, WebId, Id, Guid.Empty, Zone);
            }
        }

        /// <summary>
        /// 构建web应用程序子站点树节点
        /// </summary>
        public void BuildWebApplicationSubWebsTreeNode()
        {
            // Select and Take are lazy, so this projection runs during AddRange below, and each
            // SPSite is disposed right after its node values are read. With MaxChildrenCount 50,
            // at most 51 site collections are projected.
            var treeNodes = WebApplicationManager.GetWebApplicationSiteCollection(Id).Cast<SPSite>().Select(site =>
            {
                using (site)
                {
                    return new TreeNode
                    {
                        id = site.RootWeb.ID.ToString(),
                        siteId = site.ID.ToString(),
                        webId = site.RootWeb.ID.ToString(),
                        label = site.RootWeb.Title,
                        type = TreeNodeType.Web.ToString(),
                        hasUniquePermission = site.RootWeb.HasUniqueRoleAssignments,
                        isRootWeb = true,
                        urlZone = site.Zone.ToString()
                    };
                }
            }).Take(MaxChildrenCount + 1);

            ChildTreeNodes.AddRange(treeNodes);
        }

        /// <summary>
        /// 构建页站点所有子站点树节点
        /// </summary>
        public void BuildAllSubSitesChildTreeNode()
        {
            // Opened without a zone argument and disposed before returning; only the web's
            // unique-permission flag and the site's zone are read from it.
            using (var site = new SPSite(SiteId))
            {
                using (var web = site.OpenWeb(WebId))
                {
                    // The ref prefix keeps this placeholder's id from equalling the plain web ID
                    // that the web's own node uses as its id.
                    ChildTreeNodes.Add(new TreeNode
                    {
                        id = string.Format("ref{0}", WebId),
                        label = Resources.DomainResource.ScopeTree_AllSubSitesLabel,
                        siteId = SiteId.ToString(),
                        webId = WebId.ToString(),
                        urlZone = site.Zone.ToString(),
                        hasUniquePermission = web.HasUniqueRoleAssignments,
                        type = TreeNodeType.AllSubWebs.ToString()
                    });
                }
            }
        }

        /// <summary>
        /// 构建下级子站点树节点
        /// </summary>
        public void BuildNextLevelSubWebsTreeNode()
        {
            // Sub webs come from WebEntity, so the node type must be Web; each node takes the
            // builder's Zone, not one read from the web.
            var treeNodes = WebEntity.GetNextLevelSubWebs().Cast<SPWeb>().Select(web => new TreeNode
            {
                id = web.ID.ToString(),
                label = web.Title,
                type = TreeNodeType.Web.ToString(),
                webId = web.ID.ToString(),
                siteId = web.Site.ID.ToString(),
                hasUniquePermission = web.HasUniqueRoleAssignments,
                urlZone = Zone.ToString()
            }).Take(MaxChildrenCount + 1);

            ChildTreeNodes.AddRange(treeNodes);
        }

        /// <summary>
        /// 构建下级子列表树节点
        /// </summary>
        public void BuildNextLevelSubListsTreeNode()
        {
            // Document libraries get the DocumentLib type and every other base type gets List; the
            // constructor creates a FolderEntity for both, so either can be expanded into folders.
            var treeNodes = WebEntity.GetNextLevelSubLists().Cast<SPList>().Select(list => new TreeNode
            {
                id = list.ID.ToString(),
                label = list.Title,
                type = list.BaseType == SPBaseType.DocumentLibrary ? TreeNodeType.DocumentLib.ToString() : TreeNodeType.List.ToString(),
                listId = list.ID.ToString(),
                webId = list.ParentWeb.ID.ToString(),
                siteId = list.ParentWeb.Site.ID.ToString(),
                hasUniquePermission = list.HasUniqueRoleAssignments,
                urlZone = Zone.ToString()
            }).Take(MaxChildrenCount + 1);
            ChildTreeNodes.AddRange(treeNodes);
        }

        /// <summary>
        /// 构建列表第一级的文件夹树节点
        /// </summary>
        public void BuildListFirstLevelFolderTreeNode()
        {
            // Folder entries become Folder nodes and any other first-level entry becomes an Item
            // node, with the same cap of MaxChildrenCount plus one.
            var treeNodes = FolderEntity.GetListFirstLevelFolder().Cast<FolderInfo>().Select(folderInfo => new TreeNode
            {
                id = folderInfo.Id.ToString(),
                label = folderInfo.Name,
                type = folderInfo.FType == FolderType.Folder ? TreeNodeType.Folder.ToString() : TreeNodeType.Item.ToString(),
                listId = folderInfo.ListId.ToString(),
                webId = folderInfo.WebId.ToString(),
                siteId = folderInfo.SiteId.ToString(),
                hasUniquePermission = folderInfo.HasUniquePermission,
                urlZone = Zone.ToString()
            }).Take(MaxChildrenCount + 1);

            ChildTreeNodes.AddRange(treeNodes);
        }

        /// <summary>
        /// 构建列和视图权限树节点
        /// </summary>
        public void BuildCVPSettingsTreeNode()
        {
            // An empty Id falls back to WebId; for example, Id empty and WebId X give the ids
            // cvpcolumnX and cvpviewX.
            var selfId = Id == Guid.Empty ? WebId : Id;
            // Both nodes are always added, column first, and neither carries a zone or a
            // unique-permission value.
            ChildTreeNodes.AddRange(new List<TreeNode>
                {
                    new TreeNode
                    {
                        id = string.Format("cvpcolumn{0}", selfId),
                        label = Resources.DomainResource.ScopeTree_ColumnPermissionLabel,
                        siteId = SiteId.ToString(),
                        webId = WebId.ToString(),
                        type = TreeNodeType.CVPColumn.ToString()
                    },
                    new TreeNode
                    {
                        id = string.Format("cvpview{0}", selfId),
                        label =  Resources.DomainResource.ScopeTree_ViewPermissionLabel,
                        siteId = SiteId.ToString(),
                        webId = WebId.ToString(),
                        type = TreeNodeType.CVPView.ToString()
                    }
            });
        }

        /// <summary>
        /// 构建人们和组临时节点
        /// </summary>
        public void BuildPeopleAndGroupsTreeNode()
        {
            // Read once, so the same value decides both root-only nodes and the flag on the groups
            // node; it needs a Web node type.
            var isRootWeb = WebEntity.IsRootWeb;

            // A root web gets all users, SharePoint groups and domain groups in that order; any
            // other web gets only the SharePoint groups node.
            if (isRootWeb)
            {
                ChildTreeNodes.Add(new TreeNode
                {
                    id = string.Format("pagallusers{0}", Id),
                    label = Resources.DomainResource.ScopeTree_PAGAllUserLabel,
                    siteId = SiteId.ToString(),
                    webId = WebId.ToString(),
                    type = TreeNodeType.PAGAllUsers.ToString()
                });
            }

            // Each placeholder id here is its prefix followed by Id in GUID string form.
            ChildTreeNodes.Add(new TreeNode
            {
                id = string.Format("pagsharepointgroups{0}", Id),
                label = Resources.DomainResource.ScopeTree_PAGSharePointGroupsLabel,
                siteId = SiteId.ToString(),
                webId = WebId.ToString(),
                isRootWeb = isRootWeb,
                type = TreeNodeType.PAGSharePointGroups.ToString()
            });

            if (isRootWeb)
            {
                ChildTreeNodes.Add(new TreeNode
                {
                    id = string.Format("domaingroups{0}", Id),
                    label = Resources.DomainResource.ScopeTree_PAGDomainGroupsLabel,
                    siteId = SiteId.ToString(),
                    webId = WebId.ToString(),
                    type = TreeNodeType.PAGDomainGroups.ToString()
                });
            }
        }
    }
}
