namespace ElriFen.ListTransfer.Resource {
    using Microsoft.SharePoint.Utilities;
    
    
    /// <summary>
    ///   Represents a strongly typed wrapper class that the SharePoint Resource Class Generator creates automatically.
    ///   The SPResourceClass starts with the following command:
    ///    &quot;C:\Bin\SPResourceClassGenerator.exe&quot; /util:SPResourceClass /keyNamespace:&quot;ElriFen.ListTransfer.Resource&quot; /class:&quot;ElriFenListTransferRes&quot; /directoryPath:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resource&quot; /filePath:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resource\ElriFenListTransferRes.cs&quot; /language:&quot;cs&quot; /res:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resources\ElriFenListTransferRes.xml&quot; /collectRes:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resources&quot;.
    ///    Please do not update the class manually. The resource class will be updated automatically after solution building.
    /// </summary>
    internal class ElriFenListTransferRes {
        /// <summary>
        /// SharePoint resource expression; a key such as "ActionCopy" becomes
        /// "$Resources:ActionCopy".
        /// </summary>
        private static readonly string ResourceFormat = "$Resources:{0}";
        
        /// <summary>
        /// Specifies the CultureInfo id according to which the resource should be localized in our case it is en-us.
        /// </summary>
        private static uint cid
        {
            // Uses the UI culture of the current thread, so texts follow the language of each
            // request and not a fixed locale.
            get { return (uint)System.Globalization.CultureInfo.CurrentUICulture.LCID; }
        }
        
        /// <summary>
        /// Name of the resource file
        /// </summary>
        private static string fileName = "ElriFenListTransferRes";
        
        /// <summary>
        /// Gets a specific resource by resourceKey and cultureId
        /// </summary>
        private static string GetText(string resourceKey, uint cid) {
            // Each property builds the "$Resources:" expression and resolves it from the
            // ElriFenListTransferRes resource file for the given culture id.
            string resourceName = string.Format(ResourceFormat, resourceKey);
            // SPUtility.GetLocalizedString resolves the key against the named resource file for
            // that culture id.
            return SPUtility.GetLocalizedString(resourceName, ElriFenListTransferRes.fileName, cid);
        }

        #region ResourcesProperties
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string ActionCopy 
        {
            get 
            {
                return GetText("ActionCopy", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate
        /// </summary>
        internal static string ActionDuplicate 
        {
            get 
            {
                return GetText("ActionDuplicate", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string ActionMove 
        {
            get 
            {
                return GetText("ActionMove", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. You have no permission to access this url.
        /// </summary>
        internal static string CheckUrl_AccessDenied 
        {
            get 
            {
                return GetText("CheckUrl_AccessDenied", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to URL invalid. URL should not like : /urlisnotvalid.
        /// </summary>
        internal static string CheckUrl_Invalid 
        {
            get 
            {
                return GetText("CheckUrl_Invalid", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target folder can not be current folder.
        /// </summary>
        internal static string CheckUrl_IsCurrentTarget 
        {
            get 
            {
                return GetText("CheckUrl_IsCurrentTarget", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target folder should not hide in current folder.
        /// </summary>
        internal static string CheckUrl_IsInvalid 
        {
            get 
            {
                return GetText("CheckUrl_IsInvalid", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target Url is not the same type list as source list.
        /// </summary>
        internal static string CheckUrl_ListNotSimular 
        {
            get 
            {
                return GetText("CheckUrl_ListNotSimular", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to URL should not be empty.
        /// </summary>
        internal static string CheckUrl_NullValue 
        {
            get 
            {
                return GetText("CheckUrl_NullValue", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Unknow error, please contact customer service.
        /// </summary>
        internal static string CheckUrl_UnknowError 
        {
            get 
            {
                return GetText("CheckUrl_UnknowError", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copied successfully from &apos;{0}&apos; to &apos;{1}&apos;.
        /// </summary>
        internal static string CopyFileLog 
        {
            // The text has format slots {0} and {1}, so the caller fills it with string.Format.
            get 
            {
                return GetText("CopyFileLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copied {2} items successfully to &apos;{0}&apos; and failed to &apos;{1}&apos;.
        /// </summary>
        internal static string CopyItemLog 
        {
            // Has slots {0}, {1} and {2}; {2} holds the number of items while {0} and {1} hold the
            // two target lists.
            get 
            {
                return GetText("CopyItemLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Wizard
        /// </summary>
        internal static string DocumentsCopyPage_Title 
        {
            get 
            {
                return GetText("DocumentsCopyPage_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies a document and its metadata to a new language folder or folders. If you then change the properties of one of the versions of the document, your changes are not reflected in the copied documents.
        /// </summary>
        internal static string DocumentsRibbonCopyButton_Description 
        {
            get 
            {
                return GetText("DocumentsRibbonCopyButton_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string DocumentsRibbonCopyButton_Label 
        {
            get 
            {
                return GetText("DocumentsRibbonCopyButton_Label", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies or duplicates selected items to clipboard, or moves items to another location.
        /// </summary>
        internal static string DocumentsRibbonGroup_Description 
        {
            get 
            {
                return GetText("DocumentsRibbonGroup_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy and Move
        /// </summary>
        internal static string DocumentsRibbonGroup_Title 
        {
            get 
            {
                return GetText("DocumentsRibbonGroup_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move a document along with its metadata to another SharePoint library. If the source and destination libraries have different columns names or different column requirements, you will receive an error message.
        /// </summary>
        internal static string DocumentsRibbonMoveButton_Description 
        {
            get 
            {
                return GetText("DocumentsRibbonMoveButton_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string DocumentsRibbonMoveButton_Label 
        {
            get 
            {
                return GetText("DocumentsRibbonMoveButton_Label", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate
        /// </summary>
        internal static string DuplicateActionItem_Description 
        {
            get 
            {
                return GetText("DuplicateActionItem_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate
        /// </summary>
        internal static string DuplicateActionItem_Title 
        {
            get 
            {
                return GetText("DuplicateActionItem_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicated {2} items successfully from &apos;{0}&apos; to &apos;{1}&apos;. 
        ///Click Cancel to refresh page.
        /// </summary>
        internal static string DuplicateAfterCancel 
        {
            // Has slots {0} to {2}; differs from DuplicateAfterOK only in the button it names for
            // refreshing.
            get 
            {
                return GetText("DuplicateAfterCancel", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicated {2} items successfully from &apos;{0}&apos; to &apos;{1}&apos;. 
        ///Click Refresh to refresh page.
        /// </summary>
        internal static string DuplicateAfterOK 
        {
            get 
            {
                return GetText("DuplicateAfterOK", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to You cannot duplicate this item because at least one of its options does not allow duplicating.
        /// </summary>
        internal static string DuplicateFailed 
        {
            get 
            {
                return GetText("DuplicateFailed", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicated successfully from &apos;{0}&apos; to &apos;{1}&apos;.
        /// </summary>
        internal static string DuplicateFileLog 
        {
            get 
            {
                return GetText("DuplicateFileLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicated {2} items successfully to &apos;{0}&apos; and failed to &apos;{1}&apos;.
        /// </summary>
        internal static string DuplicateItemLog 
        {
            get 
            {
                return GetText("DuplicateItemLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicating items...
        /// </summary>
        internal static string DuplicatingNotification 
        {
            get 
            {
                return GetText("DuplicatingNotification", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy To...
        /// </summary>
        internal static string ECBMenu_Copy 
        {
            get 
            {
                return GetText("ECBMenu_Copy", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string ECBMenu_CopyClipboard 
        {
            get 
            {
                return GetText("ECBMenu_CopyClipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cut
        /// </summary>
        internal static string ECBMenu_CutClipboard 
        {
            get 
            {
                return GetText("ECBMenu_CutClipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate...
        /// </summary>
        internal static string ECBMenu_Duplicate 
        {
            get 
            {
                return GetText("ECBMenu_Duplicate", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move To...
        /// </summary>
        internal static string ECBMenu_Move 
        {
            get 
            {
                return GetText("ECBMenu_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Can not delete the source folder &apos;{0}&apos; due to &apos;{1}&apos;.
        /// </summary>
        internal static string Error_Folder_CanNot_Delete 
        {
            // Has slots {0} and {1} for the folder and the reason it could not be deleted.
            get 
            {
                return GetText("Error_Folder_CanNot_Delete", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to The source folder &apos;{0}&apos; is disabled.
        /// </summary>
        internal static string Error_Folder_Disabled 
        {
            get 
            {
                return GetText("Error_Folder_Disabled", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cannot move file &apos;{0}&apos; from library &apos;{1}&apos; to library &apos;{2}&apos; because existing major versions of the file will lose metadata values in target library.
        /// </summary>
        internal static string Error_MajorVersion_LostMetaData 
        {
            get 
            {
                return GetText("Error_MajorVersion_LostMetaData", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cannot move file &apos;{0}&apos; from library &apos;{1}&apos; to library &apos;{2}&apos; because the library does not have column(s) &apos;{3}&apos;.
        /// </summary>
        internal static string Error_MissUerColumn 
        {
            // Has slots {0} to {3}: file, source library, target library and the missing columns.
            get 
            {
                return GetText("Error_MissUerColumn", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy or Duplicate process stopped because of {0}.
        /// </summary>
        internal static string Error_Other 
        {
            get 
            {
                return GetText("Error_Other", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move process stopped because of {0}.
        /// </summary>
        internal static string Error_Other_Move 
        {
            get 
            {
                return GetText("Error_Other_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy process stopped because there exist a unique source column(s) &apos;{0}&apos;, and target is also in same list.
        /// </summary>
        internal static string Error_UniqueColumn_InSameList 
        {
            get 
            {
                return GetText("Error_UniqueColumn_InSameList", cid);
            }
        }
        
        /// <summary>
        /// Looks up the localized feature description.
        /// </summary>
        internal static string FeatureDescription 
        {
            get 
            {
                return GetText("FeatureDescription", cid);
            }
        }
        
        /// <summary>
        /// Looks up the localized feature title.
        /// </summary>
        internal static string FeatureTitle 
        {
            get 
            {
                return GetText("FeatureTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Wizard
        /// </summary>
        internal static string ItemCopyPage_Title 
        {
            get 
            {
                return GetText("ItemCopyPage_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Wizard
        /// </summary>
        internal static string ItemsCopyPage_Title 
        {
            get 
            {
                return GetText("ItemsCopyPage_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies a item along with its metadata to a folder or multiple folders in current list, another SharePoint list or another SharePoint site.
        /// </summary>
        internal static string ItemsRibbonCopyButton_Description 
        {
            get 
            {
                return GetText("ItemsRibbonCopyButton_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string ItemsRibbonCopyButton_Label 
        {
            get 
            {
                return GetText("ItemsRibbonCopyButton_Label", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies or duplicates selected items to another list or move an item to another location.
        /// </summary>
        internal static string ItemsRibbonGroup_Description 
        {
            get 
            {
                return GetText("ItemsRibbonGroup_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy and Move
        /// </summary>
        internal static string ItemsRibbonGroup_Title 
        {
            get 
            {
                return GetText("ItemsRibbonGroup_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move item to current list, a folder in current list, another list or subfolder in current list.
        /// </summary>
        internal static string ItemsRibbonMoveButton_Description 
        {
            get 
            {
                return GetText("ItemsRibbonMoveButton_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string ItemsRibbonMoveButton_Label 
        {
            get 
            {
                return GetText("ItemsRibbonMoveButton_Label", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to {0} item(s) copied to clipboard.
        /// </summary>
        internal static string Message_CopiedToClipBoard 
        {
            get 
            {
                return GetText("Message_CopiedToClipBoard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to {0} item(s) cut to clipboard.
        /// </summary>
        internal static string Message_CuttoClipboard 
        {
            get 
            {
                return GetText("Message_CuttoClipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to No items to paste.
        /// </summary>
        internal static string Message_NoItemsCopied 
        {
            get 
            {
                return GetText("Message_NoItemsCopied", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Paste
        /// </summary>
        internal static string Message_Paste 
        {
            get 
            {
                return GetText("Message_Paste", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to &apos;{0}&apos; item(s) pasted successfully from &apos;{1}&apos; to &apos;{2}&apos;.
        /// </summary>
        internal static string Message_PastedSuccess 
        {
            get 
            {
                return GetText("Message_PastedSuccess", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Paste and Move
        /// </summary>
        internal static string Message_PasteMove 
        {
            get 
            {
                return GetText("Message_PasteMove", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to &apos;{0}&apos; item(s) pasted successfully and &apos;{1}&apos; item(s) failed and moved failed from &apos;{2}&apos; to &apos;{3}&apos;.
        /// </summary>
        internal static string Message_PasteMoveWithError 
        {
            // Has four slots: succeeded count, failed count, source and target.
            get 
            {
                return GetText("Message_PasteMoveWithError", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to &apos;{0}&apos; item(s) pasted successfully and &apos;{1}&apos; item(s) failed from &apos;{2}&apos; to &apos;{3}&apos;.
        /// </summary>
        internal static string Message_PasteWithError 
        {
            get 
            {
                return GetText("Message_PasteWithError", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Moved successfully from &apos;{0}&apos; to &apos;{1}&apos;.
        /// </summary>
        internal static string MoveFileLog 
        {
            get 
            {
                return GetText("MoveFileLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Moved {2} items successfully to &apos;{0}&apos; and failed to &apos;{1}&apos;.
        /// </summary>
        internal static string MoveItemLog 
        {
            get 
            {
                return GetText("MoveItemLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cannot move the item &apos;{0}&apos; to its sub-folder &apos;{1}&apos;.
        /// </summary>
        internal static string MoveItem_ToSubFolder 
        {
            get 
            {
                return GetText("MoveItem_ToSubFolder", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Yes
        /// </summary>
        internal static string Overwrite 
        {
            get 
            {
                return GetText("Overwrite", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Skip
        /// </summary>
        internal static string Overwrite_Skip 
        {
            get 
            {
                return GetText("Overwrite_Skip", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Skip
        /// </summary>
        internal static string Overwrite_Skip_Move 
        {
            get 
            {
                return GetText("Overwrite_Skip_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. {0}You have not copy permission for the file &apos;{0}&apos;{0}You have not write permission for the folder &apos;{1}&apos;.
        /// </summary>
        internal static string Permission_Deny 
        {
            // Slot {0} appears three times: as a separator before each sentence and again as the
            // file name, with {1} as the folder.
            get 
            {
                return GetText("Permission_Deny", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. {0}You have not copy permission for file &apos;{0}&apos;{0}You have not delete permission for folder &apos;{1}&apos;.
        /// </summary>
        internal static string Permission_Deny_Item 
        {
            get 
            {
                return GetText("Permission_Deny_Item", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. {0}You have not move permission for the folder &apos;{0}&apos;{0} You have not delete permission for the file &apos;{1}&apos;.
        /// </summary>
        internal static string Permission_Deny_Item_Move 
        {
            get 
            {
                return GetText("Permission_Deny_Item_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. {0}You have not &apos;{1}&apos; permission for the file &apos;{0}&apos;.
        /// </summary>
        internal static string Permission_NoRight 
        {
            // Slot {0} is used both as a separator and as the file name, and {1} is the missing
            // right.
            get 
            {
                return GetText("Permission_NoRight", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Permission deny. {0}You have not move permission for file &apos;{1}&apos;.
        /// </summary>
        internal static string Permission_NoRight_Move 
        {
            get 
            {
                return GetText("Permission_NoRight_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string RibbonCopyToClipboard 
        {
            get 
            {
                return GetText("RibbonCopyToClipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies the selected items to the clipboard.
        /// </summary>
        internal static string RibbonCopyToClipboard_Des 
        {
            get 
            {
                return GetText("RibbonCopyToClipboard_Des", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cut
        /// </summary>
        internal static string RibbonCutToClipboard 
        {
            get 
            {
                return GetText("RibbonCutToClipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies the selected items to the clipboard and removes the selected items from this list. You can then paste the items into another list or a folder in this list.
        /// </summary>
        internal static string RibbonCutToClipboard_Des 
        {
            get 
            {
                return GetText("RibbonCutToClipboard_Des", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies and duplicates or moves an item to another page or folder.
        /// </summary>
        internal static string RibbonGroupDescription 
        {
            get 
            {
                return GetText("RibbonGroupDescription", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy and Move
        /// </summary>
        internal static string RibbonGroupTitle 
        {
            get 
            {
                return GetText("RibbonGroupTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Paste
        /// </summary>
        internal static string RibbonPaste 
        {
            get 
            {
                return GetText("RibbonPaste", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cancel
        /// </summary>
        internal static string Settings_BtnCancel 
        {
            get 
            {
                return GetText("Settings_BtnCancel", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to OK
        /// </summary>
        internal static string Settings_BtnOk 
        {
            get 
            {
                return GetText("Settings_BtnOk", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Attachments
        /// </summary>
        internal static string Settings_DefaultOptions_Attachments 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_Attachments", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Keep Authors and Editors
        /// </summary>
        internal static string Settings_DefaultOptions_AuthorsTimestamps 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_AuthorsTimestamps", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Default Options for Copy
        /// </summary>
        internal static string Settings_DefaultOptions_CopyOptionsTitle 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_CopyOptionsTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Set default options for Copy and Move.
        /// </summary>
        internal static string Settings_DefaultOptions_Description 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Keep item permissions
        /// </summary>
        internal static string Settings_DefaultOptions_ItemPermission 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_ItemPermission", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Default Options for Move
        /// </summary>
        internal static string Settings_DefaultOptions_MoveOptionsTitle 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_MoveOptionsTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Default Options
        /// </summary>
        internal static string Settings_DefaultOptions_Title 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Keep version information
        /// </summary>
        internal static string Settings_DefaultOptions_VersionHistory 
        {
            get 
            {
                return GetText("Settings_DefaultOptions_VersionHistory", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Clipboard
        /// </summary>
        internal static string Settings_EnableActions_Clipboard 
        {
            get 
            {
                return GetText("Settings_EnableActions_Clipboard", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string Settings_EnableActions_Copy 
        {
            get 
            {
                return GetText("Settings_EnableActions_Copy", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Enable, Control and Set default options for those actions you want to enable and disable.
        /// </summary>
        internal static string Settings_EnableActions_Description 
        {
            get 
            {
                return GetText("Settings_EnableActions_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate
        /// </summary>
        internal static string Settings_EnableActions_Duplicate 
        {
            get 
            {
                return GetText("Settings_EnableActions_Duplicate", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string Settings_EnableActions_Move 
        {
            get 
            {
                return GetText("Settings_EnableActions_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Enable Actions
        /// </summary>
        internal static string Settings_EnableActions_Title 
        {
            get 
            {
                return GetText("Settings_EnableActions_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Set global options.
        /// </summary>
        internal static string Settings_GlobalSettings_Description 
        {
            get 
            {
                return GetText("Settings_GlobalSettings_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Overwrite
        /// </summary>
        internal static string Settings_GlobalSettings_Overwrite 
        {
            get 
            {
                return GetText("Settings_GlobalSettings_Overwrite", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Global Settings
        /// </summary>
        internal static string Settings_GlobalSettings_Title 
        {
            get 
            {
                return GetText("Settings_GlobalSettings_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Manage the Event Log that records transfer operations information.
        /// </summary>
        internal static string Settings_Log_Description 
        {
            get 
            {
                return GetText("Settings_Log_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Enable Event logging
        /// </summary>
        internal static string Settings_Log_EnableLog 
        {
            get 
            {
                return GetText("Settings_Log_EnableLog", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Event Logging
        /// </summary>
        internal static string Settings_Log_Title 
        {
            get 
            {
                return GetText("Settings_Log_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Transfer Global Settings
        /// </summary>
        internal static string Settings_PageTitle 
        {
            get 
            {
                return GetText("Settings_PageTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Go to site settings
        /// </summary>
        internal static string Settings_SharePointSettings 
        {
            get 
            {
                return GetText("Settings_SharePointSettings", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Transfer Settings
        /// </summary>
        internal static string Settings_Title 
        {
            get 
            {
                return GetText("Settings_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Please select target
        /// </summary>
        internal static string SiteTreeControl_DefaultSelect 
        {
            get 
            {
                return GetText("SiteTreeControl_DefaultSelect", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Enter a full URL or choose one from the site or list.
        /// </summary>
        internal static string SiteTreePage_Description 
        {
            get 
            {
                return GetText("SiteTreePage_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select Target Wizard
        /// </summary>
        internal static string SiteTreePage_Title 
        {
            get 
            {
                return GetText("SiteTreePage_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target has a site column type &apos;{0}&apos; not support by source.
        /// </summary>
        internal static string ToolTip_MetaData_Disable 
        {
            get 
            {
                return GetText("ToolTip_MetaData_Disable", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target has no permission deny support by source.
        /// </summary>
        internal static string ToolTip_Permission 
        {
            get 
            {
                return GetText("ToolTip_Permission", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to -Duplicated
        /// </summary>
        internal static string TtileSuffix 
        {
            // Key is spelled "TtileSuffix" in the resource file too, so the property and key have
            // to stay spelled the same.
            get 
            {
                return GetText("TtileSuffix", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copies the items in the Clipboard to this location.
        /// </summary>
        internal static string RibbonPaste_Des 
        {
            get 
            {
                return GetText("RibbonPaste_Des", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to You cannot paste items to same list.
        /// </summary>
        internal static string Error_PasteToSameList 
        {
            get 
            {
                return GetText("Error_PasteToSameList", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to The product is not activated yet, please activate it before you use it.
        /// </summary>
        internal static string InvalidLicenseMessage 
        {
            get 
            {
                return GetText("InvalidLicenseMessage", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Paste
        /// </summary>
        internal static string PasteActionItem_Description 
        {
            get 
            {
                return GetText("PasteActionItem_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Paste
        /// </summary>
        internal static string PasteActionItem_Title 
        {
            get 
            {
                return GetText("PasteActionItem_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cannot duplicate item because some values in column(s) &apos;{0}&apos; are not unique in target.
        /// </summary>
        internal static string DuplicateFailedDueToUniqueValue 
        {
            get 
            {
                return GetText("DuplicateFailedDueToUniqueValue", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Duplicate process stopped because {0}.
        /// </summary>
        internal static string DuplicateFailedDueToPermission 
        {
            get 
            {
                return GetText("DuplicateFailedDueToPermission", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string CopyActionDocument_Description 
        {
            get 
            {
                return GetText("CopyActionDocument_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string CopyActionDocument_Title 
        {
            get 
            {
                return GetText("CopyActionDocument_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string CopyActionItem_Description 
        {
            get 
            {
                return GetText("CopyActionItem_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string CopyActionItem_Title 
        {
            get 
            {
                return GetText("CopyActionItem_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string MoveActionDocument_Description 
        {
            get 
            {
                return GetText("MoveActionDocument_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string MoveActionDocument_Title 
        {
            get 
            {
                return GetText("MoveActionDocument_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string MoveActionItem_Description 
        {
            get 
            {
                return GetText("MoveActionItem_Description", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string MoveActionItem_Title 
        {
            get 
            {
                return GetText("MoveActionItem_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy to current folder
        /// </summary>
        internal static string Copy_To_CurrentFolder 
        {
            get 
            {
                return GetText("Copy_To_CurrentFolder", cid);
            }
        }
        
        /// <summary>
        /// Looks up the localized message shown when the trial item limit is reached.
        /// </summary>
        internal static string ProductExtendsMsg 
        {
            get 
            {
                return GetText("ProductExtendsMsg", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Go To Target
        /// </summary>
        internal static string GoToTarget 
        {
            get 
            {
                return GetText("GoToTarget", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Please wait until other operation finished.
        /// </summary>
        internal static string OperationInProgress 
        {
            get 
            {
                return GetText("OperationInProgress", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Buy Now
        /// </summary>
        internal static string Settings_BuyNow 
        {
            get 
            {
                return GetText("Settings_BuyNow", cid);
            }
        }
        #endregion
    }
}
