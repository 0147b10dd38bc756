/*
 * Copies one account's SharePoint permissions onto the scope chosen in a data grid, in one of two
 * ways. One walks a securable-object tree with a visitor and records a progress task. The other
 * recurses directly through webs, lists, folders and items, running a handler chain on each. Both
 * entry points switch on the selected item type and open SPSite and SPWeb in using blocks. The
 * shared CloneAccountPermissionContext supplies the selected row and type, and the direct path
 * rewrites its current row, type and object before each handler-chain call. Failed scope lookups
 * are written to the operation log and then rethrown.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.BLL.WebApplicationModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;

using ElriFen.PermissionTracking.SystemInterface.WebApplicationModule;
using ISecurableObject = ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule.ISecurableObject;
namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    /// <summary>
    /// Holds no per-call state besides the context, its operation log and the account Sid, so both
    /// entry points can run on the same instance.
    /// </summary>
    internal class CloneAccountPermissionSubLevel
    {
        /// <summary>
        /// Taken from the context in the constructor; Log appends detail entries to it.
        /// </summary>
        OperationLogInfo OperationLog { get; set; }
        CloneAccountPermissionContext CloneAccountPermissionContext { get; set; }
        /// <summary>
        /// Passed to the visitor and used to find the user profile whose clone task is replaced; an
        /// empty value skips task tracking.
        /// </summary>
        string Sid { get; set; }
        public CloneAccountPermissionSubLevel(CloneAccountPermissionContext cloneAccountPermissionContext, string sid)
        {
            CloneAccountPermissionContext = cloneAccountPermissionContext;
            OperationLog = cloneAccountPermissionContext.OperationLogInfo;
            Sid = sid;
        }

        /// <summary>
        /// Visitor-based path: builds a SecurableObjectTree rooted at the selected scope and lets
        /// CloneAccountPermissionVisitor walk it.
        /// </summary>
        public void CloneAccountPermissionWithSubLevel()
        {
            DataGridItemType dataGridItemType = CloneAccountPermissionContext.ItemType;
            // One visitor instance serves every root web of a web application, so any state it
            // keeps carries across them.
            ISecurableObjectVisitor securableObjectVisitor = new CloneAccountPermissionVisitor(CloneAccountPermissionContext, Sid);
            switch (dataGridItemType)
            {
                case DataGridItemType.WebApplication:
                    WebApplicationRow webApplicationRow = CloneAccountPermissionContext.ItemRow as WebApplicationRow;
                    IWebApplicationManager webApplicationManager = new WebApplicationManager();
                    foreach (WebRow webRow in webApplicationManager.GetRootWebs(new Guid(webApplicationRow.Id)))
                    {
                        // Reset before each root web so a value set while handling one root web is
                        // not carried into the next.
                        CloneAccountPermissionContext.IsAlreadyCloneSharePointGroup = false;
                        TraversalWebRow(Sid, securableObjectVisitor, webRow);
                    }
                    break;
                case DataGridItemType.SubSite:
                case DataGridItemType.RootSite:
                    WebRow topWebRow = CloneAccountPermissionContext.ItemRow as WebRow;
                    TraversalWebRow(Sid, securableObjectVisitor, topWebRow);
                    break;
                case DataGridItemType.List:
                case DataGridItemType.DocumentLibrary:
                    ListRow listRow = CloneAccountPermissionContext.ItemRow as ListRow;
                    TraversalListRow(Sid, securableObjectVisitor, listRow);
                    break;
                case DataGridItemType.Folder:
                case DataGridItemType.DocumentSet:
                    FolderRow folderRow = CloneAccountPermissionContext.ItemRow as FolderRow;
                    TraversalFolderRow(Sid, securableObjectVisitor, folderRow);
                    break;
                case DataGridItemType.Item:
                    ItemRow itemRow = CloneAccountPermissionContext.ItemRow as ItemRow;
                    break;
            }
        }

        private void TraversalFolderRow(string userSid, ISecurableObjectVisitor securableObjectVisitor, FolderRow folderRow)
        {
            // The site and web are disposed when the block ends, after the tree and traversal have
            // finished using them.
            using (SPSite site = GetSiteById(new Guid(folderRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(folderRow.WebId)))
                {
                    using (SecurableObjectTree securableObjectTree = new SecurableObjectTree(web, int.MaxValue))
                    {
                        SPListItem securableObject = GetFolderItemById(web, new Guid(folderRow.Id), folderRow.Title);
                        // The node type follows the selected grid type: Folder maps to
                        // TreeNodeType.Folder, and anything else reaching here (DocumentSet) maps
                        // to TreeNodeType.DocumentSet.
                        TraversalDataRow(userSid, folderRow.Title, securableObjectTree, securableObjectVisitor, securableObject, CloneAccountPermissionContext.ItemType == DataGridItemType.Folder ? TreeNodeType.Folder : TreeNodeType.DocumentSet);
                    }
                }
            }
        }

        private void TraversalListRow(string userSid, ISecurableObjectVisitor securableObjectVisitor, ListRow listRow)
        {
            using (SPSite site = GetSiteById(new Guid(listRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(listRow.WebId)))
                {
                    using (SecurableObjectTree securableObjectTree = new SecurableObjectTree(web, int.MaxValue))
                    {
                        SPList securableObject = GetListById(web, new Guid(listRow.Id), listRow.Title);
                        // List maps to TreeNodeType.List; DocumentLibrary, the only other type
                        // routed here, maps to TreeNodeType.DocumentLibrary.
                        TraversalDataRow(userSid, listRow.Title, securableObjectTree, securableObjectVisitor, securableObject, CloneAccountPermissionContext.ItemType == DataGridItemType.List ? TreeNodeType.List : TreeNodeType.DocumentLibrary);
                    }
                }
            }
        }

        private void TraversalWebRow(string userSid, ISecurableObjectVisitor securableObjectVisitor, WebRow webRow)
        {
            using (SPSite site = GetSiteById(new Guid(webRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(webRow.WebId)))
                {
                    using (SecurableObjectTree securableObjectTree = new SecurableObjectTree(web, int.MaxValue))
                    {
                        // A web is itself the securable object, so no further lookup is needed
                        // below the SPWeb.
                        TraversalDataRow(userSid, webRow.Title, securableObjectTree, securableObjectVisitor, web, TreeNodeType.Site);
                    }
                }
            }
        }

        /// <summary>
        /// The tree must be built first because TreeNodeCount, read for the task's PermissionCount,
        /// is only meaningful after BuildSecurableObjectTree. With a non-empty Sid, the user's
        /// earlier clone tasks are cleared and a new task is saved and flushed before traversal
        /// starts. For example, a tree of 40 nodes gives PermissionCount 40 with ProcessIndex 1.
        /// With an empty Sid, traversal still runs but no task is recorded.
        /// </summary>
        private void TraversalDataRow(string userSid, string itemDescription, SecurableObjectTree securableObjectTree, ISecurableObjectVisitor securableObjectVisitor, SPSecurableObject securableObject, TreeNodeType treeNodeType)
        {
            ISecurableObject securableObjectNode = securableObjectTree.BuildSecurableObjectTree(securableObject, treeNodeType);
            if (!string.IsNullOrEmpty(userSid))
            {
                var userProfile = UserProfile.GetUserProfileBySid(userSid);
                userProfile.ClearTaskByType(TaskType.CloneAccountPermissionTsak);
                Task task = new Task { Name = itemDescription, PermissionCount = securableObjectTree.TreeNodeCount, Type = TaskType.CloneAccountPermissionTsak, User = userProfile, ProcessIndex = 1 };
                task.SaveAndFlush();
            }
            securableObjectTree.TraversalSecurableObject(securableObjectNode, securableObjectVisitor);
        }

        /// <summary>
        /// Creates a detail entry tied to OperationLog, adds it to the log's collection and saves
        /// it immediately, so entries written just before an exception are already stored.
        /// </summary>
        protected void Log(string targetUser, string scope, string url, OperationResultType resultType, string message)
        {
            var logDetail = new PermissionOperationLogDetailInfo();
            logDetail.AccountName = targetUser;
            logDetail.ScopeName = scope;
            logDetail.Url = url;
            logDetail.ResultType = resultType;
            logDetail.OperationLogInfo = OperationLog;
            OperationLog.OperationLogDetailInfos.Add(logDetail);
            logDetail.Save();
        }

        /// <summary>
        /// Returns an SPSite the caller must dispose. On any construction failure it writes a Fail
        /// entry with empty account, scope and url. It then throws a new Exception carrying the
        /// formatted message, with the original as inner exception.
        /// </summary>
        protected SPSite GetSiteById(Guid siteId, SPUrlZone urlZone)
        {
            SPSite site = null;
            try
            {
                site = new SPSite(siteId, urlZone);
            }
            catch (Exception ex)
            {
                Log(string.Empty, string.Empty, string.Empty, OperationResultType.Fail, string.Format(Resources.DomainResource.Log_InvalidSiteId, siteId));
                throw new Exception(string.Format(Resources.DomainResource.Log_InvalidSiteId, siteId), ex);
            }
            return site;
        }

        /// <summary>
        /// Same log-then-wrap pattern as GetSiteById. The returned SPWeb belongs to the caller,
        /// which disposes it in a using block.
        /// </summary>
        protected SPWeb GetWebById(SPSite site, Guid webId)
        {
            SPWeb spWeb = null;
            try
            {
                spWeb = site.OpenWeb(webId);
            }
            catch (Exception ex)
            {
                Log(string.Empty, string.Empty, string.Empty, OperationResultType.Fail, string.Format(Resources.DomainResource.Log_InvalidWebId, webId));
                throw new Exception(string.Format(Resources.DomainResource.Log_InvalidWebId, webId), ex);
            }
            return spWeb;
        }

        /// <summary>
        /// No exception is caught here. A folder that does not exist, or one with no backing list
        /// item, is logged by title and reported as an SPException rather than a plain Exception.
        /// </summary>
        private SPListItem GetFolderItemById(SPWeb web, Guid folderId, string scopeTitle)
        {
            SPListItem spListItem = null;
            SPFolder folder = web.GetFolder(folderId);
            if (folder.Exists && folder.Item != null)
                spListItem = folder.Item;
            else
            {
                Log(string.Empty, scopeTitle, string.Empty, OperationResultType.Fail, string.Format(Resources.DomainResource.Log_InvalidFolderScope, scopeTitle));
                throw new SPException(string.Format(Resources.DomainResource.Log_InvalidFolderScope, scopeTitle));
            }
            return spListItem;
        }

        /// <summary>
        /// Only SPException from the Lists indexer is logged and wrapped; any other exception type
        /// propagates without a log entry. Callers may pass an empty title, which then appears as
        /// an empty scope in the log.
        /// </summary>
        private SPList GetListById(SPWeb web, Guid listId, string listTitle)
        {
            SPList list = null;
            try
            {
                list = web.Lists[listId];
            }
            catch (SPException ex)
            {
                Log(string.Empty, listTitle, string.Empty, OperationResultType.Fail, string.Format(Resources.DomainResource.Log_InvalidListScope, listTitle));
                throw new Exception(string.Format(Resources.DomainResource.Log_InvalidListScope, listTitle), ex);
            }
            return list;
        }

        /// <summary>
        /// Direct path: no visitor and no task. Each object is pushed into the context and handled
        /// by the handler chain, recursing down from the selected scope.
        /// </summary>
        public void ClonePermission()
        {
            DataGridItemType dataGridItemType = CloneAccountPermissionContext.ItemType;
            switch (dataGridItemType)
            {
                case DataGridItemType.WebApplication:
                    WebApplicationRow selectedWebApplicationRow = CloneAccountPermissionContext.ItemRow as WebApplicationRow;
                    IWebApplicationManager webApplicationManager = new WebApplicationManager();
                    foreach (WebRow webRow in webApplicationManager.GetRootWebs(new Guid(selectedWebApplicationRow.Id)))
                    {
                        // Same per-root-web reset as in CloneAccountPermissionWithSubLevel.
                        CloneAccountPermissionContext.IsAlreadyCloneSharePointGroup = false;
                        ClonePermission(webRow, CloneAccountPermissionContext);
                    }
                    break;
                case DataGridItemType.SubSite:
                case DataGridItemType.RootSite:
                    WebRow topWebRow = CloneAccountPermissionContext.ItemRow as WebRow;
                    ClonePermission(topWebRow, CloneAccountPermissionContext);
                    break;
                case DataGridItemType.List:
                case DataGridItemType.DocumentLibrary:
                    ListRow listRow = CloneAccountPermissionContext.ItemRow as ListRow;
                    ClonePermission(listRow, CloneAccountPermissionContext);
                    break;
                case DataGridItemType.Folder:
                case DataGridItemType.DocumentSet:
                    FolderRow folderRow = CloneAccountPermissionContext.ItemRow as FolderRow;
                    ClonePermission(folderRow, CloneAccountPermissionContext);
                    break;
                case DataGridItemType.Item:
                    ItemRow itemRow = CloneAccountPermissionContext.ItemRow as ItemRow;
                    ClonePermission(itemRow, CloneAccountPermissionContext);
                    break;
            }
        }

        /// <summary>
        /// Opens the web from the row's ids and hands it to the recursive SPWeb overload, which
        /// also covers its lists, items and subwebs.
        /// </summary>
        private void ClonePermission(WebRow webRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            using (SPSite site = GetSiteById(new Guid(webRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(webRow.WebId)))
                {
                    ClonePermission(web, cloneAccountPermissionContext);
                }
            }
        }
        private void ClonePermission(ListRow listRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            using (SPSite site = GetSiteById(new Guid(listRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(listRow.WebId)))
                {
                    SPList list = GetListById(web, new Guid(listRow.Id), listRow.Title);
                    // The list itself is handled first, then only the items and folders inside it
                    // that have unique permissions.
                    InternalClonePermission(list, cloneAccountPermissionContext);
                    InternalCloneItemsPermission(list, cloneAccountPermissionContext);
                }
            }
        }

        private void ClonePermission(FolderRow folderRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            using (SPSite site = GetSiteById(new Guid(folderRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(folderRow.WebId)))
                {
                    SPListItem spListItem = GetFolderItemById(web, new Guid(folderRow.Id), folderRow.Title);
                    // The folder's own permissions are cloned, then those of descendants with
                    // unique permissions found by the folder-scoped query.
                    InternalClonePermission(spListItem.Folder, cloneAccountPermissionContext);
                    InternalCloneItemsPermission(spListItem.Folder, cloneAccountPermissionContext);
                }
            }
        }

        private void ClonePermission(ItemRow itemRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            using (SPSite site = GetSiteById(new Guid(itemRow.SiteId), SPUrlZone.Default))
            {
                using (SPWeb web = GetWebById(site, new Guid(itemRow.WebId)))
                {
                    // No title is available on an ItemRow, so a failed lookup is logged with an
                    // empty scope. Only this single item is handled, with no descendants.
                    SPList list = GetListById(web, new Guid(itemRow.ListId), string.Empty);
                    SPListItem spListItem = list.GetItemById(itemRow.ItemId);
                    InternalClonePermission(spListItem, cloneAccountPermissionContext);
                }
            }
        }

        /// <summary>
        /// Recursion depth matches site depth. Each web is handled, then its non-hidden lists;
        /// hidden lists and their items are skipped entirely.
        /// </summary>
        private void ClonePermission(SPWeb web, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            InternalClonePermission(web, cloneAccountPermissionContext);
            foreach (SPList list in web.Lists)
            {
                if (!list.Hidden)
                {
                    // A list that inherits from its web needs no handling of its own, but its
                    // items are still queried because they can have unique permissions while the
                    // list inherits.
                    if (list.HasUniqueRoleAssignments)
                    {
                        InternalClonePermission(list, cloneAccountPermissionContext);
                    }
                    InternalCloneItemsPermission(list, cloneAccountPermissionContext);
                }
            }
            foreach (SPWeb subWeb in web.Webs)
            {
                // Each SPWeb from web.Webs is disposed once its subtree is finished, so at most
                // one open SPWeb per level is held during recursion.
                using (subWeb)
                {
                    ClonePermission(subWeb, cloneAccountPermissionContext);
                }
            }
        }

        private void InternalCloneItemsPermission(SPList  list, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            QueryUniquePermission queryUniquePermission = new QueryUniquePermission();
            // The query decides which items qualify; only those it returns are processed here.
            IList<SPListItem>listItems = queryUniquePermission.GetItemsWithUniquePermission(list);
            InternalCloneItemsPermission(listItems, cloneAccountPermissionContext);
        }

        private void InternalCloneItemsPermission(SPFolder folder, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            QueryUniquePermission queryUniquePermission = new QueryUniquePermission();
            IList<SPListItem> listItems = queryUniquePermission.GetItemsWithUniquePermission(folder);
            InternalCloneItemsPermission(listItems,cloneAccountPermissionContext);
        }

        /// <summary>
        /// A null result is treated as nothing to do. Items backed by a folder go through the
        /// SPFolder overload, so they are classified as Folder or DocumentSet instead of Item.
        /// </summary>
        private void InternalCloneItemsPermission(IEnumerable<SPListItem> listItems, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            if (listItems != null)
            {
                foreach (SPListItem listItem in listItems)
                {
                    if (listItem.Folder != null)
                        InternalClonePermission(listItem.Folder, cloneAccountPermissionContext);
                    else
                        InternalClonePermission(listItem, cloneAccountPermissionContext);
                }
            }
        }

        /// <summary>
        /// Describes the item as an ItemRow (UniqueId as Id, the numeric ID as ItemId, plus site,
        /// web and zone). It writes that row into the shared context and then runs the handler
        /// chain on it.
        /// </summary>
        private void InternalClonePermission(SPListItem listItem, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            var itemRow = new ItemRow()
            {
                HasUniquePermission = listItem.HasUniqueRoleAssignments,
                Id = listItem.UniqueId.ToString(),
                ItemType = DataGridItemType.Item.ToString(),
                SiteId = listItem.Web.Site.ID.ToString(),
                WebId = listItem.Web.ID.ToString(),
                UrlZone = listItem.Web.Site.Zone.ToString(),
                ItemId =  listItem.ID
            };
            cloneAccountPermissionContext.UpdateContext(itemRow, DataGridItemType.Item, listItem);
            InternalClonePermission(cloneAccountPermissionContext);
        }

        private void InternalClonePermission(SPFolder folder, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            SPListItem listItem = folder.Item;
            // A folder counts as a DocumentSet when its ProgID contains "DocumentSet" in any
            // letter case. A null ProgID, or one without that text, makes it a plain Folder.
            DataGridItemType dataGridItemType = folder.ProgID != null && folder.ProgID.IndexOf("DocumentSet", StringComparison.OrdinalIgnoreCase) != -1 ? DataGridItemType.DocumentSet : DataGridItemType.Folder;
            // Permission state and site/web ids come from the folder's list item, while Id is the
            // folder's own UniqueId.
            var folderRow = new FolderRow()
            {
                HasUniquePermission = listItem.HasUniqueRoleAssignments,
                Id = folder.UniqueId.ToString(),
                ItemType = dataGridItemType.ToString(),
                SiteId = listItem.Web.Site.ID.ToString(),
                WebId = listItem.Web.ID.ToString(),
                UrlZone = listItem.Web.Site.Zone.ToString()
            };
            cloneAccountPermissionContext.UpdateContext(folderRow, dataGridItemType, listItem);
            InternalClonePermission(cloneAccountPermissionContext);
        }

        private void InternalClonePermission(SPList list, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // Only a DocumentLibrary base type yields DocumentLibrary; every other base type is
            // treated as List.
            DataGridItemType dataGridItemType = list.BaseType == SPBaseType.DocumentLibrary ? DataGridItemType.DocumentLibrary : DataGridItemType.List;
            var listRow = new ListRow()
            {
                HasUniquePermission = list.HasUniqueRoleAssignments,
                Id = list.ID.ToString(),
                ItemType = dataGridItemType.ToString(),
                SiteId = list.ParentWeb.Site.ID.ToString(),
                WebId = list.ParentWeb.ID.ToString(),
                UrlZone = list.ParentWeb.Site.Zone.ToString()
            };
            // Overwrites the context's current row, type and object, so anything read from the
            // context afterwards refers to this list.
            cloneAccountPermissionContext.UpdateContext(listRow, dataGridItemType, list);
            InternalClonePermission(cloneAccountPermissionContext);
        }

        private void InternalClonePermission(SPWeb web, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // Every web is described as a SubSite, including a root web reached through the
            // recursion. Id and WebId both hold the web's ID.
            var webRow = new WebRow()
            {
                HasUniquePermission = web.HasUniqueRoleAssignments,
                Id = web.ID.ToString(),
                ItemType = DataGridItemType.SubSite.ToString(),
                SiteId = web.Site.ID.ToString(),
                UrlZone = web.Site.Zone.ToString(),
                WebId = web.ID.ToString(),
                Url = web.ServerRelativeUrl
            };
            cloneAccountPermissionContext.UpdateContext(webRow, DataGridItemType.SubSite, web);
            InternalClonePermission(cloneAccountPermissionContext);
        }

        /// <summary>
        /// A new handler chain is generated for each object. It reads only the context, so
        /// UpdateContext must run before this call, as every caller here does.
        /// </summary>
        private void InternalClonePermission(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            var cloneAccountPermissionHandlerChain = CloneAccountPermissionHandlerChainGenerator.GenerateCloneAccountPermissionHandeler();
            cloneAccountPermissionHandlerChain.HandleRequest(cloneAccountPermissionContext);
        }
    }
}
