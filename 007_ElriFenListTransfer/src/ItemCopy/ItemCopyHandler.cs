/*
 * Copies the selected items of a SharePoint list into a folder of a target list, or moves them
 * when the profile's DeleteSourceItem flag is set, and reports progress through a ProgressData
 * record. Source and target site, web and list are opened lazily from the IDs in the Profile under
 * its user token, and Dispose releases whichever were opened. Copy runs its steps in order. It
 * checks add permission, expands selected folders into their contents, and refuses a copy into the
 * source folder or a move into the moved folder or one of its subfolders. It then hands each item
 * to ListSynchronizer, deletes moved source items and finally writes an operation log line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.ListTransfer.Foundation.Log;
using ElriFen.ListTransfer.ItemCopy.Synchronizer;
using ElriFen.ListTransfer.Progress;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Data;
using ElriFen.ListTransfer.Resource;
using ElriFen.ListTransfer.Common;
using ElriFen.ListTransfer.ItemCopy.Model;
using ElriFen.ListTransfer.Foundation;
using Microsoft.SharePoint.Taxonomy;

using ElriFen.ListTransfer.Utilities;


namespace ElriFen.ListTransfer.ItemCopy
{
    class ItemCopyHandler : IDisposable
    {
        /// <summary>
        /// These backing fields stay null until their property is first read, so Dispose only
        /// releases objects that were actually opened.
        /// </summary>
        SPSite _sourceSite;
        SPWeb _sourceWeb;
        SPList _sourceList;
        SPSite _targetSite;
        SPWeb _targetWeb;
        SPList _targetList;
        UserOperation userInfoOperation;

        protected SPSite SourceSite
        {
            get
            {
                if (_sourceSite == null)
                {
                    // Opening the site with the profile's user token makes later permission checks
                    // and writes run as that user rather than the process account.
                    _sourceSite = new SPSite(setting.SourceSiteId, setting.CurrentUserToken);
                }
                return _sourceSite;
            }
        }
        protected SPWeb SourceWeb
        {
            get
            {
                if (_sourceWeb == null)
                {
                    _sourceWeb = SourceSite.OpenWeb(setting.SourceWebId);
                }
                return _sourceWeb;
            }
        }
        protected SPList SourceList
        {
            get
            {
                if (_sourceList == null)
                {
                    // GetList takes the list's relative URL from the profile; the web itself is
                    // resolved by ID on the line above.
                    _sourceList = SourceWeb.GetList(setting.SourceListRelativeUrl);
                }
                return _sourceList;
            }
        }
        protected SPSite TargetSite
        {
            get
            {
                if (_targetSite == null)
                {
                    _targetSite = new SPSite(setting.TargetSiteId, setting.CurrentUserToken);
                }
                return _targetSite;
            }
        }
        protected SPWeb TargetWeb
        {
            get
            {
                if (_targetWeb == null)
                {
                    _targetWeb = TargetSite.OpenWeb(setting.TargetWebId);
                }
                return _targetWeb;
            }
        }
        protected SPList TargetList
        {
            get
            {
                if (_targetList == null)
                {
                    _targetList = TargetWeb.GetList(setting.TargetListRelativeUrl);
                }
                return _targetList;
            }
        }

        /// <summary>
        /// Created on first use against the target web URL, passed along with this handler to
        /// ListSynchronizer, and disposed in Dispose.
        /// </summary>
        internal UserOperation UserInfoOperation
        {
            get
            {
                if (userInfoOperation == null)
                {
                    userInfoOperation = new UserOperation(TargetWeb.Url);
                }
                return userInfoOperation;
            }
        }

        /// <summary>
        /// The profile is shared state. CopyItem and IsCurrentFolder may fill in
        /// SourceListFolderUrl, and Copy sets Logger to the progress record.
        /// </summary>
        Profile setting = null;
        /// <summary>
        /// Pipe-separated item IDs such as "3|7|12" for Copy; DuplicateItem expects a single
        /// integer here.
        /// </summary>
        string sourceItemIds = null;

        public ItemCopyHandler(Profile copySetting, string sourceItemIds)
        {
            this.sourceItemIds = sourceItemIds;
            this.setting = copySetting;
        }
        public void Copy()
        {
            Guid progressId = setting.ProgressId;
            // A fresh progress record is registered under the profile's ProgressId; callers track
            // it and set Cancel through the same ID.
            ProgressData pd = global::ElriFen.ListTransfer.Progress.ProgressManager.Instance.GetProgress().New(progressId);

            // HaveAddItemPermission has already written the reason into pd.Status when it returns
            // false.
            if (!this.HaveAddItemPermission(pd))
            {
                pd.Complete = true;
                return;
            }
            // The result is sorted ascending and includes every item inside selected folders at
            // any depth.
            List<int> ids = this.GetItemIdsUserSelected(this.SourceList, this.sourceItemIds);

            if (this.IsCurrentFolder(ids.ToArray()))
            {
                pd.Status = ElriFenListTransferRes.Copy_To_CurrentFolder;
                pd.Complete = true;
                return;
            }
            // The expanded IDs contain every descendant of the selected folders. So if the target
            // folder's ID is among them, the target is a selected folder or lies inside one.
            if (setting.DeleteSourceItem && this.IsSubOrSelectFolder(ids.ToArray()))
            {
                SPFolder subFolder = this.TargetWeb.GetFolder(setting.TargetListFolderServerRelativeUrl);
                // Finds the selected item whose URL is a prefix of the target folder URL, for the
                // message. Appending "/" to both sides keeps "Docs/A" from matching "Docs/AB". For
                // example, "Docs/A/B/" starts with "Docs/A/".
                SPListItem movedItem = this.sourceItemIds.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => this.SourceList.GetItemById(Convert.ToInt32(id)))
                    .First(item => (subFolder.Url + "/").StartsWith(item.Url + "/", StringComparison.OrdinalIgnoreCase));
                pd.Status = string.Format(ElriFenListTransferRes.MoveItem_ToSubFolder, movedItem.Name, subFolder.Name);
                pd.Complete = true;
                return;
            }
            var sourceFolders = new List<int>();

            // From here on, synchronizer errors and permission errors are written into the
            // progress record, keyed by item ID.
            setting.Logger = pd;
            // Each ID advances CurrentUploadFile once. Folders being moved are counted in the
            // folder-deletion loop instead of here.
            pd.TotalUploadFile = ids.Count;
            foreach (int id in ids)
            {

                SPListItem sourceItem = null;

                try
                {
                    sourceItem = this.SourceList.GetItemById(id);
                    // Cancel is checked once per item; items already handled stay copied or moved.
                    if (pd.Cancel) break;
                    if (setting.DeleteSourceItem)
                    {
                        // In a move, an item the user cannot delete is skipped before copying, so
                        // it is neither copied nor removed.
                        if (!HaveDeleteItemPermission(sourceItem))
                        {
                            pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                            continue;
                        }
                    }
                    this.CopyItem(sourceItem);
                    if (setting.DeleteSourceItem)
                    {
                        // Any Warning or Error logged for this ID during the copy keeps the source
                        // item in place instead of deleting it.
                        if (pd.Messages.FirstOrDefault(l => l.ItemId == id && l.Level != LogSeverity.Info) != null)
                        {
                            pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                            continue;
                        }
                        // Folders are deferred because DeleteFolderItem only removes empty
                        // folders, and their contents are removed in this loop first.
                        if (sourceItem.FileSystemObjectType == SPFileSystemObjectType.Folder)
                        {
                            sourceFolders.Add(sourceItem.ID);
                        }
                        else
                        {
                            this.DeleteItem(sourceItem);
                            pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                        }
                    }
                    else
                    {
                        pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                    }
                }
                catch (Exception ex)
                {
                    // sourceItem is null when GetItemById itself failed.
                    setting.Logger.Write(LogSeverity.Error, id, ex.Message + "  " + (sourceItem != null ? sourceItem.Name : string.Empty));
                    pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                }

            }
            if (setting.DeleteSourceItem)
            {
                // IDs were sorted ascending, so reversing handles folders with higher IDs first. A
                // subfolder created after its parent is therefore emptied and removed before the
                // parent is checked.
                sourceFolders.Reverse();
                foreach (var folderId in sourceFolders)
                {
                    this.DeleteFolderItem(folderId);
                    pd.CurrentUploadFile = pd.CurrentUploadFile + 1;
                }
            }
            OperationLog(pd);
            pd.Complete = true;
        }
        private void OperationLog(ProgressData pd)
        {
            // Logging is switched on per web through settings stored in the source web's property
            // bag.
            ListTransferSettings settings = GenericSingleton<ListTransferSettingsManager>.Current.GetSettings(SourceList.ParentWeb.ID, SourceList.ParentWeb.Site.ID);
            if (!settings.EnableLog)
            {
                return;
            }
            // Picks one of six messages. Move wording applies whenever source items are deleted,
            // otherwise duplicate wording with AddSuffixForTitle, otherwise copy wording, each in
            // a file or item form.
            bool isDocument = SourceList is SPDocumentLibrary;
            string formatString = string.Empty;
            if (setting.DeleteSourceItem)
            {
                if (isDocument)
                {
                    formatString = ElriFenListTransferRes.MoveFileLog;
                }
                else
                {
                    formatString = ElriFenListTransferRes.MoveItemLog;
                }
            }
            else
            {
                if (setting.AddSuffixForTitle)
                {

                    if (isDocument)
                    {
                        formatString = ElriFenListTransferRes.DuplicateFileLog;
                    }
                    else
                    {
                        formatString = ElriFenListTransferRes.DuplicateItemLog;
                    }
                }
                else
                {
                    if (isDocument)
                    {
                        formatString = ElriFenListTransferRes.CopyFileLog;
                    }
                    else
                    {
                        formatString = ElriFenListTransferRes.CopyItemLog;
                    }
                }
            }

            // A leading slash is added when missing, so a folder URL "Docs/A" becomes the web URL
            // followed by "/Docs/A".
            string sourceFolderUrl = SourceList.ParentWeb.Url + (setting.SourceListFolderUrl.StartsWith("/") ? setting.SourceListFolderUrl : "/" + setting.SourceListFolderUrl);
            string targetFolderUrl = setting.TargetListFolderAbsoluteUrl;
            // Placeholders are user, count, source folder and target folder. The count is the
            // expanded total, not the number that succeeded.
            string message = string.Format(formatString, setting.CurrentLoginUser, pd.TotalUploadFile, sourceFolderUrl, targetFolderUrl);

            ProjectGlobal.ProductLogger.WriteTrace(message);
        }
        /// <summary>
        /// Copies one item and returns the ID from the synchronizer, or 0 when sourceItemIds does
        /// not parse as a positive integer. For example, "3|7" yields 0.
        /// </summary>
        public int DuplicateItem()
        {
            int itemId = 0;
            int.TryParse(this.sourceItemIds, out itemId);
            if (itemId > 0)
            {
                SPListItem sourceItem = this.SourceList.GetItemById(itemId);
                int id = this.CopyItem(sourceItem);
                OperationLog(setting.Logger as ProgressData);
                return id;
            }
            return 0;
        }

        /// <summary>
        /// Called after the folder's contents were moved. The folder is removed only when nothing
        /// remains in it.
        /// </summary>
        private void DeleteFolderItem(int id)
        {
            try
            {
                SPListItem item = this.SourceList.GetItemById(id);
                if (item.Folder.ItemCount == 0)
                {
                    this.DeleteItem(item);
                }
                else
                {
                    // Reports the folder path relative to the list root. For example,
                    // "/sites/a/Docs/F/G" with root "/sites/a/Docs" gives "/F/G".
                    setting.Logger.Write(LogSeverity.Error, id, string.Format(ElriFenListTransferRes.Error_Folder_CanNot_Delete, item.Folder.ServerRelativeUrl.Substring(item.ParentList.RootFolder.ServerRelativeUrl.Length)));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged per folder so the remaining folders are still processed.
                setting.Logger.Write(LogSeverity.Error, id, ex.Message);
            }
        }
        private int CopyItem(SPListItem sourceItem)
        {
            // The first item copied fixes SourceListFolderUrl on the shared profile, and later
            // items reuse it.
            if (string.IsNullOrEmpty(setting.SourceListFolderUrl))
            {
                this.SetSourceFolder(sourceItem);
            }
            ListSynchronizer sync = new ListSynchronizer(this.SourceList, sourceItem, this.TargetList, setting, this);
            return sync.Sync(true);
        }

        private void DeleteItem(SPListItem sourceItem)
        {
            try
            {
                // The flag is set on the item's own parent web and reset in finally even when
                // Recycle or Delete throws.
                sourceItem.ParentList.ParentWeb.AllowUnsafeUpdates = true;
                // The item goes to the recycle bin when the web has one enabled, and is deleted
                // permanently otherwise.
                if (sourceItem.Web.RecycleBinEnabled)
                {
                    sourceItem.Recycle();
                }
                else
                {
                    sourceItem.Delete();
                }
            }
            finally { sourceItem.ParentList.ParentWeb.AllowUnsafeUpdates = false; }
        }

        /// <summary>
        /// Stores the folder that contains the item: a folder's parent, a file's parent folder, or
        /// the list root for plain items.
        /// </summary>
        private void SetSourceFolder(SPListItem sourceItem)
        {
            if (sourceItem.Folder != null)
            {
                setting.SourceListFolderUrl = sourceItem.Folder.ParentFolder.Url;
            }
            else if (sourceItem.File != null)
            {
                setting.SourceListFolderUrl = sourceItem.File.ParentFolder.Url;
            }
            else
            {
                setting.SourceListFolderUrl = sourceItem.ParentList.RootFolder.Url;
            }
        }

        private bool IsSubOrSelectFolder(int[] allIds)
        {
            bool isSubOrSelectFolder = false;
            // Only applies when source and target are the same list.
            if (this.TargetList.ID == this.SourceList.ID)
            {
                SPFolder targetFolder = this.TargetWeb.GetFolder(setting.TargetListFolderServerRelativeUrl);
                // A list root folder has no Item, so a copy into the root never matches here.
                if (targetFolder.Exists && targetFolder.ParentListId != Guid.Empty && targetFolder.Item != null)
                {
                    int folderId = targetFolder.Item.ID;
                    if (allIds != null)
                    {
                        isSubOrSelectFolder = Array.IndexOf(allIds, folderId) >= 0;
                    }
                }
            }
            return isSubOrSelectFolder;
        }

        private bool IsCurrentFolder(int[] allIds)
        {
            bool isCurrentFolder = false;
            if (this.TargetList.ID == this.SourceList.ID)
            {
                SPFolder targetFolder = this.TargetWeb.GetFolder(setting.TargetListFolderServerRelativeUrl);
                if (targetFolder.Exists && targetFolder.ParentListId != Guid.Empty)
                {
                    if (string.IsNullOrEmpty(setting.SourceListFolderUrl))
                    {
                        // With no known source folder, the containing folder of the first selected
                        // item stands in for it.
                        SetSourceFolder(this.SourceList.GetItemById(allIds[0]));
                    }
                    // Folders are compared by UniqueId, so different URL spellings of the same
                    // folder still match.
                    if (this.SourceList.ParentWeb.GetFolder(setting.SourceListFolderUrl).UniqueId == targetFolder.UniqueId)
                    {
                        isCurrentFolder = true;
                    }
                }
            }
            return isCurrentFolder;
        }

        private bool HaveAddItemPermission(ProgressData pd)
        {
            bool haveAddItemPermission = true;
            try
            {
                var targetFolderAbsoluteUrl = setting.TargetListFolderAbsoluteUrl;
                // The URL is decoded first so the server-relative search below matches names with
                // spaces or other encoded characters.
                targetFolderAbsoluteUrl = SPEncode.UrlDecodeAsUrl(targetFolderAbsoluteUrl);
                if (targetFolderAbsoluteUrl.StartsWith("http"))
                {
                    // An absolute URL is cut down to the part starting at the target list's root
                    // folder path. For example, a URL ending in "/sites/a/Docs/F" becomes
                    // "/sites/a/Docs/F".
                    targetFolderAbsoluteUrl = targetFolderAbsoluteUrl.Substring(targetFolderAbsoluteUrl.IndexOf(this.TargetList.RootFolder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase));
                }

                var targetFolder = this.TargetList.ParentWeb.GetFolder(targetFolderAbsoluteUrl);
                // Subfolders are checked on their own item, which can carry unique permissions;
                // the root folder has no item, so the list is checked instead.
                if (targetFolder.Item != null)
                {
                    if (!targetFolder.Item.DoesUserHavePermissions((SPBasePermissions.AddListItems)))
                    {
                        pd.Status = ElriFenListTransferRes.Permission_Deny;
                        haveAddItemPermission = false;
                    }
                }
                else
                {
                    if (!this.TargetList.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                    {
                        pd.Status = ElriFenListTransferRes.Permission_Deny;
                        haveAddItemPermission = false;
                    }
                }


            }
            catch (Exception ex)
            {
                pd.Complete = true;
                pd.Status = ex.Message;
                haveAddItemPermission = false;
            }
            return haveAddItemPermission;
        }

        /// <summary>
        /// Writes a per-item error to the log when delete permission is missing; the caller then
        /// skips that item.
        /// </summary>
        private bool HaveDeleteItemPermission(SPListItem item)
        {
            bool haveDeleteItemPermission = true;
            if (!item.DoesUserHavePermissions((SPBasePermissions.DeleteListItems)))
            {
                haveDeleteItemPermission = false;
                setting.Logger.Write(LogSeverity.Error, item.ID, string.Format(ElriFenListTransferRes.Permission_Deny_Item, item.Name));
            }
            return haveDeleteItemPermission;
        }

        /// <summary>
        /// Webs are disposed before the sites that opened them.
        /// </summary>
        public void Dispose()
        {
            if (_targetWeb != null)
            {
                _targetWeb.Dispose();
            }
            if (_targetSite != null)
            {
                _targetSite.Dispose();
            }
            if (_sourceWeb != null)
            {
                _sourceWeb.Dispose();
            }
            if (_sourceSite != null)
            {
                _sourceSite.Dispose();
            }
            if (this.userInfoOperation != null)
            {
                userInfoOperation.Dispose();
            }
        }
        /// <summary>
        /// Deletes the listed IDs from the target list, then updates the list. A non-numeric ID
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private void DeleteSourceItems(string sourceItemIds)
        {
            var sItemIds = sourceItemIds.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            var intItemIds = sItemIds.ConvertAll(s => Convert.ToInt32(s));
            intItemIds.ForEach(id => this.TargetList.GetItemById(id).Delete());
            this.TargetList.Update();
        }

        /// <summary>
        /// For example, "5|9" where 9 is a folder holding 10 and 11 gives [5, 9, 10, 11]. Union
        /// drops duplicates when a folder and its child are both selected.
        /// </summary>
        private List<int> GetItemIdsUserSelected(SPList sourceList, string sourceItemIds)
        {
            var sItemIds = sourceItemIds.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            var userSelectedIds = sItemIds.ConvertAll(s => Convert.ToInt32(s));
            List<int> userSelectedFolderIds = GetFolderItemIds(sourceList, userSelectedIds.ToArray());
            List<int> itemIdsInFolders = GetItemIdsInFolder(sourceList, userSelectedFolderIds.ToArray());
            userSelectedIds = userSelectedIds.Union(itemIdsInFolders).ToList();

            userSelectedIds.Sort();

            return userSelectedIds;
        }

        /// <summary>
        /// Returns those IDs that are folders, in one query. The IDs are chained into an OR of
        /// equalities, so 3 and 7 become Or(Eq 7, Eq 3), and that chain is ANDed with FSObjType 1.
        /// </summary>
        private List<int> GetFolderItemIds(SPList sourceList, int[] itemIds)
        {
            var itemIdsInFolder = new List<int>();
            SPQuery query = new SPQuery();
            string filterCaml = string.Empty;
            foreach (var id in itemIds)
            {
                if (string.IsNullOrEmpty(filterCaml))
                {
                    filterCaml = Caml.Eq("ID", id.ToString(), CamlDataType.Counter);
                }
                else
                {
                    filterCaml = Caml.Or(Caml.Eq("ID", id.ToString(), CamlDataType.Counter), filterCaml);
                }
            }

            filterCaml = Caml.And(Caml.Eq("FSObjType", "1", CamlDataType.Counter), filterCaml);

            query.ViewFields = "<FieldRef Name='ID' />";
            // RecursiveAll lets the query match selected folders that sit inside subfolders, not
            // just at the list root.
            query.ViewXml = string.Format("<View Scope='RecursiveAll'><Query>{0}</Query></View> ", Caml.Where(filterCaml));

            SPListItemCollectionPosition position = new SPListItemCollectionPosition(string.Empty);
            DataTable itemsTable = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out position);
            if (itemsTable != null)
            {
                foreach (DataRow row in itemsTable.Rows)
                {
                    // Only ID is requested, so the first column is read as the integer ID.
                    itemIdsInFolder.Add((int)row[0]);
                }
            }
            return itemIdsInFolder;
        }

        /// <summary>
        /// Runs one query per folder with Folder set and RecursiveAll scope, returning every file,
        /// item and subfolder below it at any depth.
        /// </summary>
        private List<int> GetItemIdsInFolder(SPList sourceList, int[] folderIds)
        {
            var itemIdsInFolder = new List<int>();
            foreach (int id in folderIds)
            {
                SPQuery query = new SPQuery();
                query.Folder = sourceList.GetItemById(id).Folder;

                // The empty Query applies no filter, so everything under the folder is returned.
                query.ViewXml = @"
                <View Scope='RecursiveAll'>
                  <Query>
                  </Query>
                </View>                  
                ";
                query.ViewFields = "<FieldRef Name='ID' />";

                SPListItemCollectionPosition position = new SPListItemCollectionPosition(string.Empty);
                DataTable itemsTable = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out position);
                if (itemsTable != null)
                {
                    foreach (DataRow row in itemsTable.Rows)
                    {
                        itemIdsInFolder.Add((int)row[0]);
                    }
                }
            }
            return itemIdsInFolder;
        }
    }
}
