/*
 * Copies one SharePoint list item, document or folder from a source list into a target list under
 * the rules of a Profile. It records which target item each source item became, so later runs
 * update that copy instead of adding another. Sync picks the path from the list types. When both
 * lists are document libraries, CopyLibraryItem places the file or folder and leaves the result in
 * the targetItem field, and SyncDoc then copies metadata, publishing and permissions. Any other
 * pairing goes through GetTargetItem, ItemSynchronizer, SyncAttachment and SyncPermission, and
 * then stores the target id in the source item's property bag under the profile id.
 * DeleteTargetItem reads those stored ids back to remove the copies, so it and Sync both need the
 * five-argument constructor to have filled the lists, the item and the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;

using ElriFen.ListTransfer.ItemCopy.Model;
using ElriFen.ListTransfer.Utilities;
using ElriFen.ListTransfer.Foundation.Log;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// Handles a single source item per instance, with the state for one copy run held in fields
    /// rather than passed between the document-library helpers.
    /// </summary>
    class ListSynchronizer
    {

        Microsoft.SharePoint.SPList sourceList;
        Microsoft.SharePoint.SPList targetList;
        Microsoft.SharePoint.SPListItem sourceItem;
        /// <summary>
        /// Set as a side effect by CopyFolder and CopyFile and returned by CopyLibraryItem. For a
        /// folder it holds the deepest folder on the path, and for a file it holds the new file's
        /// item, or null when IfCanCopy refused the copy.
        /// </summary>
        Microsoft.SharePoint.SPListItem targetItem;
        Profile profile;
        List<int> ids;
        /// <summary>
        /// Only the five-argument constructor sets this. UserInfoOperation forwards to it, so
        /// version copying needs that constructor.
        /// </summary>
        ItemCopyHandler copyHandler;


        internal ListSynchronizer()
        {

        }

        /// <summary>
        /// Keeps only the profile and the id list. sourceList, targetList, sourceItem and the
        /// handler stay null, so Sync, DeleteTargetItem and UserInfoOperation can't be used on an
        /// instance built this way.
        /// </summary>
        internal ListSynchronizer(Profile profile, List<int> ids)
        {
            this.profile = profile;
            this.ids = ids;
        }

        /// <summary>
        /// Sets every field that Sync, DeleteTargetItem and the version-copy path read. The handler
        /// is the object UserInfoOperation forwards to when version authors are resolved.
        /// </summary>
        internal ListSynchronizer(Microsoft.SharePoint.SPList sourceList, Microsoft.SharePoint.SPListItem listItem, Microsoft.SharePoint.SPList targetList, Profile profile, ItemCopyHandler handler)
        {
            this.sourceList = sourceList;
            this.targetList = targetList;
            this.profile = profile;
            this.sourceItem = listItem;
            this.copyHandler = handler;
        }

        /// <summary>
        /// Maps users onto the target side. CopyFileVersions uses it to find each version's author
        /// and to build the user values written into the Created By and Modified By fields.
        /// </summary>
        internal UserOperation UserInfoOperation
        {
            get { return copyHandler.UserInfoOperation; }
        }
        /// <summary>
        /// Only when both lists are document libraries is the file content or folder structure
        /// copied. Any other pairing, including a library with a plain list, copies fields and
        /// attachments through the list-item path.
        /// </summary>
        internal int Sync(bool manual)
        {
            int targetItemId = 0;
           
            if (sourceList.BaseType == SPBaseType.DocumentLibrary && targetList.BaseType == SPBaseType.DocumentLibrary)
            {
                //copy document
                targetItemId = SyncDoc(sourceList, sourceItem, targetList, profile);
            }
            else
            {
                //copy list item
                targetItemId = Sync(sourceList, sourceItem, targetList, profile);
            }

            // A return of 0 means no target item came out of the run. SyncDoc returns 0 both when
            // the copy was refused and after it logged an exception.
            return targetItemId;
        }


        /// <summary>
        /// Removes every target item recorded for the source item under this profile. For a folder,
        /// the ids come from all items beneath it, as gathered by GetTargetItemIdList.
        /// </summary>
        internal void DeleteTargetItem()
        {
            List<int> targetItemIdList;
            try
            {
                targetItemIdList = this.GetTargetItemIdList(sourceItem, profile.ID);

                if (targetItemIdList.Count > 0)
                {
                    // Each id is deleted on its own. A delete that throws, for example because the
                    // target was already removed, is ignored and the loop goes on with the next
                    // id.
                    foreach (int id in targetItemIdList)
                    {
                        try
                        {
                            // Unsafe updates are enabled only around the single delete call.
                            targetList.ParentWeb.AllowUnsafeUpdates = true;
                            targetList.Items.DeleteItemById(id);
                            targetList.ParentWeb.AllowUnsafeUpdates = false;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (Exception)
            {
            }
        }

        #region Copy list item
        /// <summary>
        /// Finds or creates the target through GetTargetItem, then lets ItemSynchronizer copy field
        /// values. Attachments are replaced and the item saved only when fields changed.
        /// Permissions and the stored link are refreshed on every run, so a rerun with no field
        /// changes still reapplies rights.
        /// </summary>
        private int Sync(SPList sourceList, SPListItem sourceItem, SPList targetList, Profile profile)
        {

            #region copy content
            //copy content
            ItemSynchronizer itemSync = new ItemSynchronizer(profile, this);
            // Passing null as unionItem makes GetTargetItem read the id from the source item's own
            // property bag instead of a union mapping.
            SPListItem targetItem = GetTargetItem(targetList, sourceItem, null, profile);
            if (targetItem != null)
            {
                // Attachments.Add only takes effect when the item is next saved, which is why
                // SyncAttachment runs before UpdateListItem and not after it.
                bool modify = itemSync.Sync(sourceItem, targetItem);

                if (modify)
                { 
                    //copy attachment
                    SyncAttachment(sourceList, sourceItem, targetList, targetItem, profile);
                    UpdateListItem(targetItem);

                }
                SyncPermission(sourceItem, targetItem, profile);
                // Stores the target id so the next run's GetTargetItemId returns this item and
                // updates it instead of adding a new one.
                SetTargetItemId(sourceItem, targetItem.ID, profile.ID);
                return targetItem.ID;
            }
            else
                return 0;
            #endregion
        }
        #endregion

        #region Copy Document
        /// <summary>
        /// Places the document or folder with CopyLibraryItem, copies its metadata, publishes the
        /// target file to match a major source version, and copies permissions. Any exception is
        /// logged with the source name, and the method then returns 0.
        /// </summary>
        private int SyncDoc(SPList sourceList, SPListItem sourceItem, SPList targetList, Profile profile)
        {
            SPListItem targetItem = CopyLibraryItem(targetList, sourceItem, null, profile);
            try
            {
                if (targetItem != null)
                {
                    //copy content
                    ItemSynchronizer itemSync = new ItemSynchronizer(profile, this);
                    bool modify = itemSync.Sync(sourceItem, targetItem);
                    if (modify)
                    {
                        UpdateListItem(targetItem);
                    }
                    // Folders have no file, version or publish state, so only files go through the
                    // version-matching step.
                    if (sourceItem.FileSystemObjectType != SPFileSystemObjectType.Folder)
                    {

                        bool versioningEnabled = targetList.EnableVersioning && sourceList.EnableVersioning;
                        // Minor-version handling applies only when both libraries keep versions
                        // and the target also keeps minor versions; otherwise no publish is
                        // attempted.
                        bool minorVersioningEnabled = !targetList.EnableMinorVersions ? false : versioningEnabled;
                        // The UI label tells the state apart: a label ending in ".0", for example
                        // "3.0", is a major version, which the target copy must match by being
                        // published.
                        bool asMinorVersion = sourceItem.File.UIVersionLabel.EndsWith(".0");
                        // Publishing also needs the profile's SyncVersion flag. Publishing writes
                        // another version on the target, so with SyncMetaData on, the log records
                        // that the copied metadata was lost on the published version.
                        if (asMinorVersion && minorVersioningEnabled && profile.SyncVersion)
                        {
                            targetItem.Web.AllowUnsafeUpdates = true;
                            targetItem.File.Publish(targetItem.File.CheckInComment);
                            if (profile.SyncMetaData)
                            {
                                string message = sourceItem.File.Name;

                                if (targetItem.Folder != null)
                                {
                                    if (targetItem.Folder.ServerRelativeUrl != targetList.RootFolder.ServerRelativeUrl)
                                    {
                                        // Builds the path relative to the library root for the log
                                        // message. For example, root "/sites/t/Docs", folder
                                        // "/sites/t/Docs/A/B" and file "x.docx" give
                                        // "/A/B/x.docx".
                                        message = targetItem.Folder.ServerRelativeUrl.Substring(targetList.RootFolder.ServerRelativeUrl.Length) + "/" + message;
                                    }
                                }
                                profile.Logger.Write(LogSeverity.Error, sourceItem.ID, string.Format(ElriFenListTransferRes.Error_MajorVersion_LostMetaData, message));
                            }
                            targetItem.Web.AllowUnsafeUpdates = false;
                        }
                    }
                    SyncPermission(sourceItem, targetItem, profile);
                    return targetItem.ID;
                }
            }
            catch (Exception ex)
            {
                // The source item's name is appended to the exception message so the log shows
                // which document failed.
                profile.Logger.Write(LogSeverity.Error, sourceItem.ID, ex.Message + "  " + sourceItem.Name);
            }
            return 0;
        }

        /// <summary>
        /// Sync approval status
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="targetItem"></param>
        /// <param name="profile"></param>
        private static void SyncApprovalStatus(SPListItem sourceItem, SPListItem targetItem, Profile profile)
        {
            // The moderation status is compared as the integer text of the enum value. Approved
            // and denied are replayed only when the user holds ApproveItems on the target list.
            // Pending becomes a publish, which puts the target file into the approval queue.
            targetItem.Web.AllowUnsafeUpdates = true;
            if (sourceItem[SPBuiltInFieldId._ModerationStatus].ToString() == ((int)SPModerationStatusType.Approved).ToString())
            {
                if (targetItem.ParentList.DoesUserHavePermissions(SPBasePermissions.ApproveItems))
                {
                    targetItem.File.Approve(sourceItem.ModerationInformation.Comment);
                }
            }
            else if (sourceItem[SPBuiltInFieldId._ModerationStatus].ToString() == ((int)SPModerationStatusType.Denied).ToString())
            {
                if (targetItem.ParentList.DoesUserHavePermissions(SPBasePermissions.ApproveItems))
                {
                    targetItem.File.Deny(sourceItem.ModerationInformation.Comment);
                }
            }
            else if (sourceItem[SPBuiltInFieldId._ModerationStatus].ToString() == ((int)SPModerationStatusType.Pending).ToString())
            {
                targetItem.File.Publish(sourceItem.File.CheckInComment);
            }
            targetItem.Web.AllowUnsafeUpdates = false;
        }
        #endregion

        #region Coppy permission
        /// <summary>
        /// Only the Source and SourceOrUnion permission actions copy rights, and only from a source
        /// item with its own role assignments; an item that inherits leaves the target's rights
        /// untouched. Copying needs ManagePermissions on both items. Without it, an information
        /// entry is logged, worded for a move or a copy according to DeleteSourceItem.
        /// </summary>
        private void SyncPermission(SPListItem sourceItem, SPListItem targetItem, Profile profile)
        {
            if (profile.PermissionAction == PermissionAction.Source || profile.PermissionAction == PermissionAction.SourceOrUnion)
            {

                if (sourceItem.HasUniqueRoleAssignments && sourceItem.DoesUserHavePermissions(SPBasePermissions.ManagePermissions) && targetItem.DoesUserHavePermissions(SPBasePermissions.ManagePermissions))
                {
                    //Remove all permission on target item
                    targetItem.Web.AllowUnsafeUpdates = true;
                    // The target's rights are cleared first so the result matches the source's
                    // assignments instead of merging with what the target already had.
                    RemoveItemAllPermissions(targetItem);

                    foreach (SPRoleAssignment assignment in sourceItem.RoleAssignments)
                    {
                        this.SetRoleDefinition(targetItem, assignment);
                    }
                    targetItem.Web.AllowUnsafeUpdates = false;
                }
                else if (sourceItem.HasUniqueRoleAssignments && (!sourceItem.DoesUserHavePermissions(SPBasePermissions.ManagePermissions) || !targetItem.DoesUserHavePermissions(SPBasePermissions.ManagePermissions)))
                {
                    if (profile.DeleteSourceItem)
                    {
                        // The target is named by its file URL, or by its title for a list item
                        // that has no file.
                        profile.Logger.Write(LogSeverity.Information, sourceItem.ID, string.Format(ElriFenListTransferRes.Permission_NoRight_Move, targetItem.File == null ? targetItem.Title : targetItem.File.ServerRelativeUrl));
                    }
                    else
                    {
                        profile.Logger.Write(LogSeverity.Information, sourceItem.ID, string.Format(ElriFenListTransferRes.Permission_NoRight, targetItem.File == null ? targetItem.Title : targetItem.File.ServerRelativeUrl));
                    }
                }
            }
        }
        /// <summary>
        /// Leaves the item with unique rights and no assignments. Breaking inheritance with false
        /// copies none of the parent's assignments, while an item that is already unique has each
        /// assignment removed.
        /// </summary>
        private void RemoveItemAllPermissions(SPListItem item)
        {
            if (!item.HasUniqueRoleAssignments)
            {
                item.BreakRoleInheritance(false);
            }
            else
            {
                // Removes from the end so the remaining indexes stay valid. A count of 3 removes
                // 2, then 1, then 0. A removal that throws is skipped.
                for (int i = item.RoleAssignments.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        item.RoleAssignments.Remove(i);
                    }
                    catch
                    { }
                }
            }
        }
        /// <summary>
        /// Merges one source assignment into the item. GetAssignmentByPrincipal throws when the
        /// principal has no assignment there, and that exception is the signal to build a new one.
        /// </summary>
        private void SetRoleDefinition(SPListItem item, SPRoleAssignment assignment)
        {
            SPRoleAssignment thisassignment = null;
            bool add = false;
            try
            {
                thisassignment = item.RoleAssignments.GetAssignmentByPrincipal(assignment.Member);
            }

            catch (System.Exception)
            {
                thisassignment = new SPRoleAssignment(assignment.Member);
                add = true;
            }
            foreach (SPRoleDefinition rd in assignment.RoleDefinitionBindings)
            {
                // Guest bindings are never copied, and a binding the principal already has is not
                // added twice.
                if (rd.Type != SPRoleType.Guest && !thisassignment.RoleDefinitionBindings.Contains(rd))
                {
                    thisassignment.RoleDefinitionBindings.Add(rd);
                }
            }

            if (add)
            {
                // A new assignment is added only if it ended up with at least one binding. For
                // example, a source assignment holding only a Guest binding adds nothing.
                if (thisassignment.RoleDefinitionBindings.Count > 0)
                {
                    try
                    {
                        item.RoleAssignments.Add(thisassignment);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            else
            {
                // An assignment that already existed on the item is saved in place with the
                // bindings merged in.
                thisassignment.Update();
            }
        }
        #endregion

        #region Sync attachment

        /// <summary>
        /// Replaces attachments rather than merging them. The target's attachments are deleted and
        /// every source attachment is added again, but only when the profile asks for it and both
        /// lists allow attachments.
        /// </summary>
        private void SyncAttachment(SPList sourceList, SPListItem sourceItem, SPList targetList, SPListItem targetItem, Profile profile)
        {
            if (profile.SyncAttach && sourceList.EnableAttachments && targetList.EnableAttachments)
            {
                //delete all attachments of the target item
                DeleteAttachment(targetItem);
                AttachmentInfo[] attachements = ItemCopyUtility.GetListItemAttachments(sourceItem);
                foreach (AttachmentInfo attachinfo in attachements)
                {
                    try
                    {
                        // The stream length is converted to int, so a stream longer than
                        // int.MaxValue throws OverflowException. That failure, like any other
                        // failure to add, skips just that attachment.
                        targetItem.Attachments.Add(attachinfo.FileName, ItemCopyUtility.Stream2Byte(attachinfo.Stream, Convert.ToInt32(attachinfo.Stream.Length)));
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Clear all attachments of the list item
        /// </summary>
        /// <param name="listItem"></param>
        private void DeleteAttachment(SPListItem listItem)
        {
            if (listItem.ParentList.EnableAttachments)
            {
                // The names are collected first and deleted afterwards, because deleting while
                // reading Attachments[i] by index would shift the collection under the loop.
                int count = listItem.Attachments.Count;
                if (count > 0)
                {
                    List<string> strings = new List<string>();
                    for (int i = 0; i < count; i++)
                    {
                        SPFile file = listItem.Web.GetFile(listItem.Attachments.UrlPrefix + listItem.Attachments[i]);
                        strings.Add(file.Name);
                    }
                    foreach (string str in strings)
                    {
                        listItem.Attachments.Delete(str);
                    }
                    // SystemUpdate(false) saves the deletions without a new version and without
                    // changing Modified or Editor.
                    listItem.SystemUpdate(false);
                }
            }
        }

        #endregion
        #region Copy document
        /// <summary>
        /// Returns whatever CopyFolder or CopyFile left in the targetItem field, so the caller gets
        /// the deepest folder of a folder path, or the file's item, or null for a refused file.
        /// </summary>
        private SPListItem CopyLibraryItem(SPList targetLibrary, SPListItem sourceItem, SPListItem unionItem, Profile profile)
        {
            
            targetLibrary.ParentWeb.AllowUnsafeUpdates = true;
            if (sourceItem.FileSystemObjectType == SPFileSystemObjectType.Folder)
            {
                CopyFolder(targetLibrary, sourceItem, profile);
            }
            else
            {
                CopyFile(sourceItem, profile);
            }
            targetLibrary.ParentWeb.AllowUnsafeUpdates = false;
            return targetItem;
        }

        private void CopyFile(SPListItem sourceItem, Profile profile)
        {
            // The target folder mirrors the source file's folder below the profile's source
            // folder. GetTargetFileFolder builds that path.
            SPFolder targetLibraryFolder = GetTargetFileFolder(sourceItem, profile);

            targetItem = CopyFileInternal(sourceItem.File, targetLibraryFolder, profile);
          

        }

        private  SPFolder GetTargetFileFolder(SPListItem sourceItem, Profile profile)
        {
            //Get target library folder
            string targetLibraryFolderUrl = profile.TargetListFolderAbsoluteUrl.EndsWith("/") ? profile.TargetListFolderAbsoluteUrl : profile.TargetListFolderAbsoluteUrl + "/";
            string sourceLibraryFolderUrl = profile.SourceListFolderUrl;
            string copyFileFolderUrl = sourceItem.File.ParentFolder.Url.Substring(sourceLibraryFolderUrl.Length);
            targetLibraryFolderUrl += copyFileFolderUrl.StartsWith("/") ? copyFileFolderUrl.Substring(1) : copyFileFolderUrl;
            // Decoding turns escapes such as %20 back into characters, so GetFolder sees the real
            // folder names.
            targetLibraryFolderUrl = SPEncode.UrlDecodeAsUrl(targetLibraryFolderUrl);

            if (targetLibraryFolderUrl.StartsWith("http"))
            {
                targetLibraryFolderUrl = targetLibraryFolderUrl.Substring(targetLibraryFolderUrl.IndexOf(targetList.RootFolder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase));
            }
            return targetList.ParentWeb.GetFolder(targetLibraryFolderUrl);
        }
        /// <summary>
        /// Creates the source folder's path below the profile's source folder in the target, one
        /// level at a time, and reuses levels that already exist. For example, source folder
        /// "Src/A/B" under "Src" walks ".../A/" and then ".../A/B/", and the last level ends up in
        /// targetItem.
        /// </summary>
        private void CopyFolder(SPList targetLibrary, SPListItem sourceItem, Profile profile)
        {
            //Get target library folder
            string targetLibraryFolderUrl = profile.TargetListFolderAbsoluteUrl.EndsWith("/") ? profile.TargetListFolderAbsoluteUrl : profile.TargetListFolderAbsoluteUrl + "/";
            targetLibraryFolderUrl = SPEncode.UrlDecodeAsUrl(targetLibraryFolderUrl);
            //ServerRelativeUrl does not include domain or port
            if (targetLibraryFolderUrl.StartsWith("http"))
            {
                targetLibraryFolderUrl = targetLibraryFolderUrl.Substring(targetLibraryFolderUrl.IndexOf(targetList.RootFolder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase));
            }
            string sourceFolderUrl = sourceItem.Folder.Url;
            string copyFolderUrl = sourceFolderUrl.Substring(profile.SourceListFolderUrl.Length);
            string[] folders = copyFolderUrl.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string folder in folders)
            {
                targetLibraryFolderUrl = targetLibraryFolderUrl + folder + "/";
                //Create dir if not exists
                SPFolder targetLibraryFolder = targetLibrary.ParentWeb.GetFolder(targetLibraryFolderUrl);
                if (!targetLibraryFolder.Exists)
                {
                    //relativeUrl,include domain if no relativeUrl  
                    string url = targetLibrary.ParentWeb.ServerRelativeUrl;
                    //without this the requested URI is invalid
                    if (url == "/")
                    {
                        url = string.Empty;
                    }
                    // The parent is addressed as the web's server-relative URL joined to the
                    // parent folder's web-relative URL, for example "/sites/t" with "Docs/A"
                    // giving "/sites/t/Docs/A".
                    this.targetItem = targetLibrary.Items.Add(string.Format("{0}/{1}",url,targetLibraryFolder.ParentFolder.Url), SPFileSystemObjectType.Folder, folder);
                    // The folder only exists once the new item is saved, and the next level of the
                    // loop depends on it.
                    targetItem.Update();
                }
                else
                {
                    this.targetItem = targetLibraryFolder.Item;
                }
            }

        }
        /// <summary>
        /// Returns null without copying when IfCanCopy refuses. With SyncVersion on and both
        /// libraries versioned, every source version is written first. The current file is then
        /// added on top with overwrite forced on, since the versions just written already created
        /// the file.
        /// </summary>
        private SPListItem CopyFileInternal(SPFile fileFrom, SPFolder folder, Profile profile)
        {
            SPFile fileTo = null;
            SPList targetLibrary = folder.ParentWeb.Lists[folder.ParentListId];
            bool enableVersion = targetLibrary.EnableVersioning && fileFrom.Item.ParentList.EnableVersioning;

            bool allowOverwrite = profile.Overwrite;
            if (!IfCanCopy(fileFrom, folder, profile))
            {
                return null;
            }
            if (profile.SyncVersion && enableVersion)
            {
                CopyFileVersions(fileFrom, folder, profile);
                allowOverwrite = true;
            }
            using (Stream fileContentStream = fileFrom.OpenBinaryStream())
            {
                //create copy target name
                string checkinComment = fileFrom.Item.Fields[SPBuiltInFieldId._CheckinComment].GetFieldValueAsText(fileFrom.Item[SPBuiltInFieldId._CheckinComment]);
                fileTo = folder.Files.Add(string.Format("{0}/{1}", folder.ServerRelativeUrl, fileFrom.Name), fileContentStream, allowOverwrite, checkinComment, false);

                // UpdateOverwriteVersion saves the item without adding another version on top of
                // the one the add created.
                fileTo.Item.UpdateOverwriteVersion();
            }

            return fileTo.Item;
        }
        /// <summary>
        /// check if the file can be published to target document library
        /// </summary>
        /// <param name="fileFrom"></param>
        /// <param name="folder"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        private bool IfCanCopy(SPFile fileFrom, SPFolder folder, Profile profile)
        {
            // Only an existing file with the same name in the target folder can block the copy.
            // With Overwrite on, the copy goes ahead with a warning if the user can edit the
            // existing item, and is refused otherwise. With Overwrite off, an existing file always
            // refuses the copy and logs an error. Messages use the path relative to the library
            // root.
            bool ifCopy = true;
            SPList targetLibrary = folder.ParentWeb.Lists[folder.ParentListId];
            SPFile fileTest = folder.ParentWeb.GetFile(folder.ServerRelativeUrl + "/" + fileFrom.Name);
            if (fileTest.Exists)
            {
                string fileName = fileFrom.Name;
                if (folder.ServerRelativeUrl != targetLibrary.RootFolder.ServerRelativeUrl)
                {
                    fileName = folder.ServerRelativeUrl.Substring(targetLibrary.RootFolder.ServerRelativeUrl.Length) + "/" + fileFrom.Name;
                }
                if (profile.Overwrite)
                {
                    if (fileTest.Item.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                    {
                        profile.Logger.Write(LogSeverity.Warning, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Overwrite, fileName));
                    }
                    else
                    {
                        if (profile.DeleteSourceItem)//delete item
                        {
                            profile.Logger.Write(LogSeverity.Information, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Permission_Deny_Item_Move, fileName));
                        }
                        else//keep item
                        {
                            profile.Logger.Write(LogSeverity.Information, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Permission_Deny_Item, fileName));
                        }
                        ifCopy = false;
                    }
                }
                else
                {
                    if (profile.DeleteSourceItem)
                    {
                        profile.Logger.Write(LogSeverity.Error, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Overwrite_Skip_Move, fileName));
                    }
                    else
                    {
                        profile.Logger.Write(LogSeverity.Error, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Overwrite_Skip, fileName));
                    }

                    ifCopy = false;
                }
            }
            return ifCopy;
        }
        /// <summary>
        /// Writes each entry of the source file's Versions collection to the same target URL, one
        /// add per version, so the target builds its own history. Only the first add follows
        /// profile.Overwrite; after it, allowOverwrite is true because every later add must replace
        /// the file just written.
        /// </summary>
        private void CopyFileVersions(SPFile fileFrom, SPFolder folder, Profile profile)
        {
            SPList targetLibrary = folder.ParentWeb.Lists[folder.ParentListId];
            bool enableMinorVersion = targetLibrary.EnableMinorVersions;
            SPFileVersionCollection fileVersions = fileFrom.Versions;
            bool allowOverwrite = profile.Overwrite;

            string fileName = fileFrom.Name;
            if (folder.ServerRelativeUrl != targetLibrary.RootFolder.ServerRelativeUrl)
            {
                fileName = folder.ServerRelativeUrl.Substring(targetLibrary.RootFolder.ServerRelativeUrl.Length) + "/" + fileFrom.Name;
            }
            foreach (SPFileVersion fileVersion in fileVersions)
            {
                // The stream for each version is disposed in the finally block, even when that
                // version's add throws.
                Stream fileContentStream = fileVersion.OpenBinaryStream();

                try
                {
                    SPListItemVersion itemVersionFrom = fileFrom.Item.Versions.GetVersionFromID(fileVersion.ID);
                    SPFile fileTo = null;
                    //Check user is exist 
                    SPUser createUser = this.UserInfoOperation.GetUser(itemVersionFrom.CreatedBy.User.LoginName);
                    if (createUser == null)
                    {
                        // An author who can't be found on the target is replaced by the current
                        // user, and the substitution is logged as an error naming the file.
                        createUser = targetLibrary.ParentWeb.CurrentUser;
                        profile.Logger.Write(LogSeverity.Error, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Error_MissUerColumn, fileName));
                    }
                    if (profile.SyncMetaData)
                    {

                        // The overload with users and times sets the author, editor and both dates
                        // at add time. The source creation time goes to UTC and then into the
                        // target web's regional time zone, so it shows the same moment in that
                        // site's local time.
                        fileTo = folder.Files.Add(string.Format("{0}/{1}", folder.ServerRelativeUrl, fileFrom.Name), fileContentStream, null, createUser, createUser, targetLibrary.ParentWeb.RegionalSettings.TimeZone.UTCToLocalTime(itemVersionFrom.Created.ToUniversalTime()), targetLibrary.ParentWeb.RegionalSettings.TimeZone.UTCToLocalTime(itemVersionFrom.Created.ToUniversalTime()), fileVersion.CheckInComment, allowOverwrite);
                    }
                    else
                    {
                        fileTo = folder.Files.Add(string.Format("{0}/{1}", folder.ServerRelativeUrl, fileFrom.Name), fileContentStream, allowOverwrite, fileVersion.CheckInComment, false);
                    }
                    // From here on, every later version overwrites the file the previous pass
                    // created.
                    allowOverwrite = true;
                    //Update file version
                    bool asMinorVersion = fileVersion.VersionLabel.EndsWith(".0");
                    fileTo.Item[SPBuiltInFieldId.Created] = itemVersionFrom.Created.ToLocalTime();
                    fileTo.Item[SPBuiltInFieldId.Modified] = itemVersionFrom.Created.ToLocalTime();
                    fileTo.Item[SPBuiltInFieldId.Modified_x0020_By] = UserInfoOperation.GetFieldUserValue(createUser);
                    fileTo.Item[SPBuiltInFieldId.Created_x0020_By] = UserInfoOperation.GetFieldUserValue(createUser);
                    // The field values are saved into the version just added, without creating an
                    // extra one.
                    fileTo.Item.UpdateOverwriteVersion();
                    if (asMinorVersion && enableMinorVersion)
                    {
                        // Publishing makes the target version major when the target keeps minor
                        // versions, but it writes a new version. With SyncMetaData on, that loss
                        // of the copied metadata is logged.
                        fileTo.Publish(fileVersion.CheckInComment);
                        if (profile.SyncMetaData)
                        {
                            profile.Logger.Write(LogSeverity.Error, fileFrom.Item.ID, string.Format(ElriFenListTransferRes.Error_MajorVersion_LostMetaData, fileName));
                        }
                    }
                }
                finally
                {
                    if (fileContentStream != null)
                    {
                        fileContentStream.Dispose();
                    }
                }
            }
            
        }
        /// <summary>
        /// Checks EditListItems on the folder's own item. A folder without an item, such as a
        /// library's root folder, falls back to the library's permissions.
        /// </summary>
        private bool HaveEditItemPermission(SPFolder targetFolder, Profile profile)
        {
            SPList targetLibrary = targetFolder.ParentWeb.Lists[targetFolder.ParentListId];
            bool ifCanCopy = true;
            if (targetFolder.Item != null)
            {
                if (!targetFolder.Item.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                {
                    ifCanCopy = false;
                }
            }
            else
            {
                if (!targetLibrary.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                {
                    ifCanCopy = false;
                }
            }
            return ifCanCopy;
        }
        #endregion

        #region Get Target Item
        /// <summary>
        /// Looks up the earlier copy through the stored id, using the union mapping when unionItem
        /// is given. If nothing is found, it creates a folder or a new item at the mapped target
        /// path. The new non-folder item isn't saved here; Sync saves it through UpdateListItem
        /// only when ItemSynchronizer reports changes.
        /// </summary>
        private SPListItem GetTargetItem(SPList targetList, SPListItem sourceItem,SPListItem unionItem,Profile profile)
        {
            SPListItem targetItem = null;

            int itemId = 0;
            if (unionItem != null)
            {
                itemId = GetUnionTargetItemId(sourceItem, unionItem, profile.ID);
            }
            else
            {
                itemId = GetTargetItemId(sourceItem, profile.ID);
            }
         
            if (itemId > 0)
            {
                try
                {
                    // GetItemById throws ArgumentException for an id whose item no longer exists.
                    // That case is treated as having no copy, so a new target gets created.
                    targetItem = targetList.GetItemById(itemId);
                }
                catch (ArgumentException)
                {
                    targetItem = null;
                }
            }
            if (targetItem == null)
            {
                
                SPFolder sourceFolder, targetFolder;

                if (sourceItem.FileSystemObjectType == SPFileSystemObjectType.Folder)
                {
                    sourceFolder = sourceItem.Folder;
                    if (sourceFolder != null)
                    {
                        targetFolder = GetTargetItemFolder(sourceItem, profile);
                        string folderName = sourceItem.Title;
                        // When AddSuffixForTitle is on, the folder name gets a suffix, and a
                        // number if needed, so it doesn't reuse an existing target folder.
                        if (this.profile.AddSuffixForTitle)
                        {
                            folderName = GetProperTitle(targetList.ParentWeb, targetFolder.Url, folderName);
                        }
                        SPFolder targetSubFolder= targetList.ParentWeb.GetFolder(targetFolder.Url + "/" + folderName);
                        if (!targetSubFolder.Exists)
                        {

                            string url = targetList.ParentWeb.ServerRelativeUrl;
                            if (url == "/")
                            {
                                url = string.Empty;
                            }
                            targetItem = targetList.Items.Add(string.Format("{0}/{1}",url,targetSubFolder.ParentFolder.Url), SPFileSystemObjectType.Folder, folderName);
                            string title = ElriFenListTransferCopyItemPageRes.Title;
                            targetItem[title] = folderName;
                            // The folder's title field is set from a resource-supplied field name,
                            // and the item is saved without a new version and with event firing
                            // disabled.
                            ListSynchronizer.UpdateListItem(targetItem,false);
                            targetFolder = targetItem.Folder;
                        }
                        else
                        {
                            targetItem = targetSubFolder.Item;
                            targetFolder = targetSubFolder;
                        }

                    }
                    else
                    {
                        // A folder-type item without a folder object isn't copied. An information
                        // entry is logged and null is returned.
                        profile.Logger.Write(LogSeverity.Information, sourceItem.ID, string.Format(ElriFenListTransferRes.Error_Folder_Disabled, sourceItem.Name));
                    }
                }
                else
                {
                    targetFolder = GetTargetItemFolder(sourceItem, profile);
                    if (targetFolder != null)
                    {
                        // Adds the item into the mapped folder without saving it, so it has no
                        // stored id until the caller updates it.
                        targetItem = targetList.Items.Add(targetFolder.ServerRelativeUrl, sourceItem.FileSystemObjectType);
                       
                    }
                }
            }
            else
                return targetItem;
            return targetItem;
        }
        /// <summary>
        /// Finds a free folder name. For a name "R" and suffix S, it tries "RS", then "RS(1)" up to
        /// "RS(99)", and returns the first one that doesn't exist; if every one exists, "RS(99)" is
        /// returned.
        /// </summary>
        private static string GetProperTitle(SPWeb web, string folderUrl, string folderName)
        {
            string title = folderName + ElriFenListTransferRes.TtileSuffix;
            SPFolder candidateFolder = web.GetFolder(folderUrl + "/" + title);
            if (candidateFolder.Exists)
            {
                for (int i = 1; i < 100; i++)
                {
                    title = folderName + ElriFenListTransferRes.TtileSuffix+"(" + i.ToString() + ")";
                    candidateFolder = web.GetFolder(folderUrl + "/" + title);
                    if (!candidateFolder.Exists)
                    {
                        break;
                    }
                }
            }
            return title;
        }
        /// <summary>
        /// Get the folder of thec target item base on source item
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        private SPFolder GetTargetItemFolder(SPListItem sourceItem, Profile profile)
        {
            string targetLibraryFolderUrl = profile.TargetListFolderAbsoluteUrl.EndsWith("/") ? profile.TargetListFolderAbsoluteUrl : profile.TargetListFolderAbsoluteUrl + "/";
            string sourceLibraryFolderUrl = profile.SourceListFolderUrl;
            // Uses the item's own URL rather than its parent folder's, so the last segment is cut
            // off below. For example, "Lists/Src/A/Item" under "Lists/Src" gives ".../A/Item",
            // which is trimmed to ".../A/".
            string copyFileFolderUrl = sourceItem.Url.Substring(sourceLibraryFolderUrl.Length);
            targetLibraryFolderUrl += copyFileFolderUrl.StartsWith("/") ? copyFileFolderUrl.Substring(1) : copyFileFolderUrl;
            targetLibraryFolderUrl = targetLibraryFolderUrl.Substring(0, targetLibraryFolderUrl.LastIndexOf('/') + 1);
            targetLibraryFolderUrl = SPEncode.UrlDecodeAsUrl(targetLibraryFolderUrl);

            if (targetLibraryFolderUrl.StartsWith("http"))
            {
                // As in GetTargetFileFolder, an absolute URL is cut to begin at the target root
                // folder, because GetFolder expects a server-relative path.
                targetLibraryFolderUrl = targetLibraryFolderUrl.Substring(targetLibraryFolderUrl.IndexOf(targetList.RootFolder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase));
            }
            return targetList.ParentWeb.GetFolder(targetLibraryFolderUrl);
        }
        #region



        /// <summary>
        /// Wraps one id in a list, so a stored value always holds exactly one id after a list-item
        /// sync.
        /// </summary>
        private void SetTargetItemId(SPListItem sourceItem, int targetItemId, Guid profileId)
        {
            List<int> targetItemIdList = new List<int>();
            targetItemIdList.Add(targetItemId);
            SetTargetItemIdList(sourceItem, targetItemIdList, profileId);
        }
        /// <summary>
        /// Returns the first stored id, or 0 when none is stored, which GetTargetItem takes as
        /// having no copy.
        /// </summary>
        private int GetTargetItemId(SPListItem sourceItem, Guid profileId)
        {
            int targetItemId = 0;
            List<int> targetItemIdList = GetTargetItemIdList(sourceItem, profileId);
            if (targetItemIdList.Count > 0)
            {
                targetItemId = targetItemIdList[0];
            }
            return targetItemId;
        }
        /// <summary>
        /// Writes the ids as comma-terminated text, for example [12, 34] becomes "12,34,". The
        /// property is only assigned when the text differs from what is already stored.
        /// </summary>
        private void SetTargetItemIdList(SPListItem sourceItem, List<int> targetItemIdList, Guid profileId)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (int targetItemId in targetItemIdList)
            {
                stringBuilder.Append(targetItemId);
                stringBuilder.Append(',');
            }
            if (stringBuilder.ToString() != (string)sourceItem.Properties[profileId.ToString()])
            {
                sourceItem.Properties[profileId.ToString()] = stringBuilder.ToString();
            }
        }
        /// <summary>
        /// For a normal item, parses the stored text back, so "12,34," gives [12, 34], and a
        /// missing key gives an empty list. For a folder, it collects the ids of every item below
        /// the folder instead of reading the folder's own entry.
        /// </summary>
        private List<int> GetTargetItemIdList(SPListItem item, Guid profileId)
        {
            List<int> targetItemIdList = new List<int>();

            if (item.FileSystemObjectType == SPFileSystemObjectType.Folder)
            {
                targetItemIdList = GetTargetItemIdList(item.ParentList, item.Folder, profileId);
            }
            else
            {
                if (item.Properties.ContainsKey(profileId.ToString()))
                {
                    string targetItemIds = (string)item.Properties[profileId.ToString()];
                    string[] targetItemIdArray = targetItemIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string targetItemId in targetItemIdArray)
                    {
                        // A stored piece that isn't numeric makes Convert.ToInt32 throw
                        // FormatException, which reaches the caller.
                        targetItemIdList.Add(Convert.ToInt32(targetItemId));
                    }
                }
            }
            return targetItemIdList;
        }
        private List<int> GetTargetItemIdList(SPList sourceList, SPFolder sourceFolder, Guid profileId)
        {
            List<int> targetItemIdList = new List<int>();

            SPQuery query = new SPQuery();
            // Recursive scope returns items from all subfolders but not the folders themselves, so
            // each result takes the property-bag branch and the recursion goes only one level
            // deep.
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.DatesInUtc = true;
            query.Folder = sourceFolder;
            SPListItemCollection sourceItems = sourceList.GetItems(query);
            List<int> itemIdList = new List<int>();
            foreach (SPListItem item in sourceItems)
            {
                itemIdList = GetTargetItemIdList(item, profileId);
                if (itemIdList.Count > 0)
                {
                    targetItemIdList.AddRange(itemIdList);
                }
            }
            return targetItemIdList;
        }

        /// <summary>
        /// Keeps one "source,target" pair per source id in the union item's property, with pairs
        /// separated by ';'. Setting 5 to 30 on "5,20;7,21" drops the old pair and gives
        /// "7,21;5,30".
        /// </summary>
        private void SetUnionTargetItemId(SPListItem unionItem, int sourceItemId, int targetItemId, Guid profileId)
        {

            string targetItemKey = string.Format("{0},{1}", sourceItemId, targetItemId);
            if (unionItem.Properties.ContainsKey(profileId.ToString()))
            {
                string targetItemKeyList = unionItem.Properties[profileId.ToString()] as string;
                string[] targetItemArray = targetItemKeyList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string target in targetItemArray)
                {
                    string[] itemIds = target.Split(new char[] { ',' });
                    if (itemIds[0] != sourceItemId.ToString())
                    {
                        stringBuilder.Append(target);
                        stringBuilder.Append(";");
                    }
                }
                stringBuilder.Append(targetItemKey);
                unionItem.Properties[profileId.ToString()] = stringBuilder.ToString();
            }
            else
            {
                unionItem.Properties[profileId.ToString()] = targetItemKey;
            }
        }
        /// <summary>
        /// Reads the pair written by SetUnionTargetItemId. With "7,21;5,30" and source id 5, it
        /// returns 30. The source item must also hold a key under the profile id, otherwise 0 is
        /// returned.
        /// </summary>
        private int GetUnionTargetItemId(SPListItem sourceItem, SPListItem unionItem, Guid profileId)
        {
            int targetItemId = 0;
            if (sourceItem.Properties.ContainsKey(profileId.ToString()) && unionItem.Properties.ContainsKey(profileId.ToString()))
            {
                string targetItemKeyList = unionItem.Properties[profileId.ToString()] as string;
                string[] targetItemArray = targetItemKeyList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string targetItemKey in targetItemArray)
                {
                    string[] targetItemKeys = targetItemKey.Split(new char[] { ',' });
                    if (targetItemKeys[0] == sourceItem.ID.ToString())
                    {
                        targetItemId = Convert.ToInt32(targetItemKeys[1]);
                        break;
                    }
                }
            }
            return targetItemId;
        }
        #endregion 
        #endregion

        /// <summary>
        /// Saves without adding a version, with unsafe updates allowed only for the save.
        /// </summary>
        internal static void UpdateListItem(SPListItem item)
        {
            item.Web.AllowUnsafeUpdates = true;
            item.UpdateOverwriteVersion();
            item.Web.AllowUnsafeUpdates = false;
        }

        /// <summary>
        /// SystemUpdate(false) saves without a new version and keeps Modified and Editor as they
        /// are. When enabledEventFiring is false, the save runs inside a DisabledEventFiringScope
        /// that lasts for the using block.
        /// </summary>
        internal static void UpdateListItem(SPListItem item,bool enabledEventFiring)
        {
            item.Web.AllowUnsafeUpdates = true;
            if (enabledEventFiring)
            {
                item.SystemUpdate(false);
            }
            else
            {
                using (new DisabledEventFiringScope())
                {
                    item.SystemUpdate(false);
                }
            }
            item.Web.AllowUnsafeUpdates = false;
        }
    }
}
