/*
 * Applies or removes unique permissions on SharePoint webs, lists, libraries, folders and list
 * items chosen in a data grid, and records a result for each one. ChangeInheritance turns each
 * selected row into an ItemRowAdapter, resolves the row to a SharePoint object through the Get*
 * helpers, and hands it to BreakInheritance. Every helper adds a success or failure entry to the
 * shared LogDetailInfos list, so a bad row is recorded and skipped instead of ending the batch.
 * Only after all rows are handled is the header log saved, followed by each detail entry linked to
 * it.
 */
using System;
using System.Collections.Generic;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.DataGridModule;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;
using ElriFen.PermissionTracking.BLL.OperationLogBLL;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.ChangeInheritanceModule
{
    /// <summary>
    /// Holds per-call log entries in an instance list, so one instance should run one
    /// ChangeInheritance call at a time.
    /// </summary>
    public class ChangeInheritanceManager : IChangeInheritanceManager
    {
        public ChangeInheritanceManager()
        {
            LogDetailInfos = new List<InheritanceOperationLogDetailInfo>();
        }

        /// <summary>
        /// Collects detail entries from every helper during a call; it is emptied at the start of
        /// each ChangeInheritance call.
        /// </summary>
        private List<InheritanceOperationLogDetailInfo> LogDetailInfos { get; set; }

        /// <summary>
        /// Returns the id of the saved header log; bBreak true gives each object its own
        /// permissions, false makes it inherit again.
        /// </summary>
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public int ChangeInheritance(IEnumerable<object> selectItems, bool bBreak, string sid)
        {
            // When no profile matches the sid, the operator name is stored as an empty string.
            var userProfile = UserProfile.GetUserProfileBySid(sid);
            var operationLogInfo = new OperationLogInfo
                                            {
                                                ActionName = DomainResource.Log_ChangeInheritance_ActionName,
                                                Created = DateTime.UtcNow,
                                                OperationLogType = OperationLogType.ChangeInheritance,
                                                Operator = userProfile == null ? string.Empty : userProfile.Name
                                            };


            // Recreates the list if it was set to null, then clears entries left over from an
            // earlier call.
            LogDetailInfos = LogDetailInfos ?? new List<InheritanceOperationLogDetailInfo>();
            LogDetailInfos.Clear();

            foreach (var item in selectItems)
            {
                // Rows are expected as string-keyed dictionaries, which the adapter maps to a
                // typed row such as WebRow, ListRow, FolderRow or ItemRow.
                var dictionary = item as Dictionary<string, object>;
                var itemRowAdapter = new ItemRowAdapter(dictionary);
                var webRow = itemRowAdapter.ItemRow as WebRow;
                // Site collection rows are skipped and produce no log entry.
                if (webRow != null && webRow.ItemType == DataGridItemType.Site.ToString())
                {
                    continue;
                }

                if (webRow != null && webRow.ItemType == DataGridItemType.Web.ToString())
                {
                    // A malformed SiteId or Id string makes the Guid constructor throw here,
                    // outside any of the helpers' catch blocks.
                    var hostWeb = GetSPWeb(new Guid(webRow.SiteId), new Guid(webRow.Id), webRow.Title);
                    if (hostWeb != null)
                    {
                        // A web secures itself, so it is both the object changed and the web whose
                        // unsafe-update flag is toggled.
                        BreakInheritance(hostWeb, hostWeb, bBreak, hostWeb.Title, hostWeb.Url);
                        // Each helper opens a new SPSite, so the site is disposed once this row is
                        // done.
                        hostWeb.Site.Dispose();
                    }
                }
                else
                {
                    var listRow = itemRowAdapter.ItemRow as ListRow;
                    if (listRow != null)
                    {
                        // A list or document library row ends with continue, so the folder and
                        // item checks below never see it.
                        if (listRow.ItemType == DataGridItemType.List.ToString() ||
                            listRow.ItemType == DataGridItemType.DocumentLibrary.ToString())
                        {
                            var list = GetSPList(new Guid(listRow.SiteId), new Guid(listRow.WebId), new Guid(listRow.Id),
                                                 listRow.Title);
                            if (list == null)
                                continue;

                            BreakInheritance(list, list.ParentWeb, bBreak, list.Title,
                                             CombinUrl(list.ParentWeb.Url, list.RootFolder.Url));
                            list.ParentWeb.Site.Dispose();
                            continue;
                        }
                    }

                    // The folder branch has no continue, so the ItemRow check below still runs for
                    // the same row, acting only when its type is ListItem.
                    var folderRow = itemRowAdapter.ItemRow as FolderRow;
                    if (folderRow != null)
                    {
                        if (folderRow.ItemType == DataGridItemType.NoImplicitFolder.ToString() ||
                            folderRow.ItemType == DataGridItemType.ImplicitFolder.ToString())
                        {
                            SPFolder folder;
                            // Without a folder Guid, the folder is found through its list item id
                            // instead.
                            if (string.IsNullOrEmpty(folderRow.Id))
                            {
                                var folderItem = GetSPItemFolder(new Guid(folderRow.SiteId), new Guid(folderRow.WebId),
                                                                 new Guid(folderRow.ListId),
                                                                 folderRow.ItemId, folderRow.Title);
                                folder = folderItem == null ? null : folderItem.Folder;
                            }
                            else
                                folder = GetSPFolder(new Guid(folderRow.SiteId), new Guid(folderRow.WebId), new Guid(folderRow.Id),
                                                     folderRow.Title);
                            // Permissions are set on the folder's list item, so a folder that is
                            // missing or has no item is skipped.
                            if (folder == null || !folder.Exists || folder.Item == null)
                                continue;

                            BreakInheritance(folder.Item, folder.ParentWeb, bBreak, folder.Name,
                                             CombinUrl(folder.ParentWeb.Url, folder.Url));
                            folder.ParentWeb.Site.Dispose();
                        }
                    }

                    var itemRow = itemRowAdapter.ItemRow as ItemRow;
                    if (itemRow != null)
                    {
                        // The type must be ListItem; folder types are ignored here.
                        if (itemRow.ItemType == DataGridItemType.ListItem.ToString())
                        {
                            var listItem = GetSPItem(new Guid(itemRow.SiteId), new Guid(itemRow.WebId),
                                                     new Guid(itemRow.ListId), itemRow.ItemId, itemRow.Title);
                            if (listItem != null)
                            {
                                BreakInheritance(listItem, listItem.Web, bBreak, listItem.Name,
                                                 CombinUrl(listItem.Web.Url, listItem.Url));
                                listItem.Web.Site.Dispose();
                            }
                        }
                    }
                }
            }

            //日志都写到最后执行，保证操作都成功进行
            operationLogInfo.Save();
            // Detail entries are linked to the header only after it is saved.
            foreach (var info in LogDetailInfos)
            {
                info.OperationLogInfo = operationLogInfo;
                info.Save();
            }

            return operationLogInfo.Id;
        }

        private string CombinUrl(string url, string partUrl)
        {
            return String.Format("{0}{1}{2}", url, (url.EndsWith("/") || partUrl.StartsWith("/")) ? "" : "/", partUrl);
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws when the name is not an SPUrlZone member.
        /// </summary>
        private SPUrlZone ConvertToUrlZone(string urlZone)
        {
            return (SPUrlZone)Enum.Parse(typeof(SPUrlZone), urlZone);
        }

        /// <summary>
        /// Returns an open SPSite that the caller must dispose, or null after logging a failure
        /// that names the site id.
        /// </summary>
        private SPSite GetSPSite(Guid siteId)
        {
            try
            {
                var site = new SPSite(siteId);
                // A site whose root web does not exist is sent to the catch block so it is logged
                // like an invalid id.
                if (!site.RootWeb.Exists)
                    throw new Exception();
                return site;
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                                       {
                                           Id = Guid.NewGuid(),
                                           ResultType = OperationResultType.Fail,
                                           Message = string.Format(DomainResource.Log_InvalidSiteId, siteId)
                                       });
                return null;
            }
        }

        /// <summary>
        /// Opens a web inside a newly opened site; the caller owns the site and disposes it through
        /// web.Site.
        /// </summary>
        private SPWeb GetSPWeb(Guid siteId, Guid webId, string title)
        {
            try
            {
                var site = GetSPSite(siteId);
                var web = site == null ? null : site.OpenWeb(webId);
                // When no web is returned, the site is disposed here because no caller will get a
                // reference to it.
                if (web == null && site != null)
                    site.Dispose();
                return web;
            }
            catch (Exception)
            {
                // The message names the title when one is given and the web id otherwise; internal
                // calls pass an empty title, so they log the id.
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                {
                    Id = Guid.NewGuid(),
                    ResultType = OperationResultType.Fail,
                    Message = !string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_WebNotExits, title) : string.Format(DomainResource.Log_InvalidWebId, webId),
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Returns a list whose ParentWeb.Site the caller must dispose, or null after logging.
        /// </summary>
        private SPList GetSPList(Guid siteId, Guid webId, Guid listId, string title)
        {
            try
            {
                // The empty title makes any web failure log the web id, while list failures use
                // the list's title.
                var web = GetSPWeb(siteId, webId, string.Empty);
                var list = web == null ? null : web.Lists[listId];
                // When no list is returned, the site behind the web is released here.
                if (list == null && web != null)
                    web.Site.Dispose();
                return list;
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                {
                    Id = Guid.NewGuid(),
                    ResultType = OperationResultType.Fail,
                    Message = !string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidListScope, title) : string.Format(DomainResource.Log_InvalidListId, listId),
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Looks a folder up by its unique id and treats a folder that does not exist the same as a
        /// failed lookup.
        /// </summary>
        private SPFolder GetSPFolder(Guid siteId, Guid webId, Guid folderId, string title)
        {
            try
            {
                var web = GetSPWeb(siteId, webId, string.Empty);
                var folder = web == null ? null : web.GetFolder(folderId);
                if ((folder == null || !folder.Exists) && web != null)
                    web.Site.Dispose();
                // Throwing here sends the missing folder to the catch block, so it is logged with
                // the folder message.
                if (folder == null || !folder.Exists) throw new Exception("Folder not exists.");
                return folder;
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                {
                    Id = Guid.NewGuid(),
                    ResultType = OperationResultType.Fail,
                    Message = !string.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidFolderScope, title) : string.Format(DomainResource.Log_InvalidFolderId, folderId),
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Finds a folder's list item by its integer id when the grid row has no folder Guid;
        /// failures are logged with folder messages.
        /// </summary>
        public SPListItem GetSPItemFolder(Guid siteId, Guid webId, Guid listId, int itemId, string title)
        {
            try
            {
                // A failure to find the list is logged by GetSPList, so a null here returns
                // without adding a second entry.
                var list = GetSPList(siteId, webId, listId, title);
                if (list == null)
                    return null;
                return list.GetItemById(itemId);
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                {
                    Id = Guid.NewGuid(),
                    ResultType = OperationResultType.Fail,
                    Message = String.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidFolderId, itemId) : string.Format(DomainResource.Log_InvalidFolderScope, title),
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Same lookup as GetSPItemFolder, but failures are logged with list item messages.
        /// </summary>
        public SPListItem GetSPItem(Guid siteId, Guid webId, Guid listId, int itemId, string title)
        {
            try
            {
                var list = GetSPList(siteId, webId, listId, title);
                if (list == null)
                    return null;
                return list.GetItemById(itemId);
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
                {
                    Id = Guid.NewGuid(),
                    ResultType = OperationResultType.Fail,
                    Message = String.IsNullOrEmpty(title) ? string.Format(DomainResource.Log_InvalidItemId, itemId) : string.Format(DomainResource.Log_InvalidItemScope, title),
                    ScopeName = string.IsNullOrEmpty(title) ? DomainResource.Search_Result_NoTitle : title
                });
                return null;
            }
        }

        /// <summary>
        /// Brings the object into the requested permission state and logs success even when no
        /// change was needed.
        /// </summary>
        private void BreakInheritance(ISecurableObject securableObject, SPWeb hostWeb, bool bBreak, string scopeName, string url)
        {
            // The web's earlier setting is saved so it can be put back once the change is made.
            var oldUnsafeUpdate = hostWeb.AllowUnsafeUpdates;
            hostWeb.AllowUnsafeUpdates = true;

            if (bBreak)
            {
                // BreakRoleInheritance(true) copies the parent's role assignments, so access stays
                // the same until someone edits it.
                if (!securableObject.HasUniqueRoleAssignments)
                    securableObject.BreakRoleInheritance(true);
            }
            else
            {
                // ResetRoleInheritance drops the unique assignments and makes the object inherit
                // from its parent again.
                if (securableObject.HasUniqueRoleAssignments)
                    securableObject.ResetRoleInheritance();
            }

            // Success entries carry the URL built by the caller, while failure entries from the
            // helpers have no URL.
            LogDetailInfos.Add(new InheritanceOperationLogDetailInfo
            {
                Id = Guid.NewGuid(),
                ResultType = OperationResultType.Success,
                Url = url,
                ScopeName = string.IsNullOrEmpty(scopeName) ? DomainResource.Search_Result_NoTitle : scopeName
            });

            // Restores the web's earlier unsafe-update setting after the change.
            hostWeb.AllowUnsafeUpdates = oldUnsafeUpdate;
        }
    }
}
