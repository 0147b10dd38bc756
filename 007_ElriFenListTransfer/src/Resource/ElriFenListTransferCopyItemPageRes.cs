namespace ElriFen.ListTransfer.Resource {
    using System;
    using Microsoft.SharePoint.Utilities;
    
    
    /// <summary>
    ///   Represents a strongly typed wrapper class that the SharePoint Resource Class Generator creates automatically.
    ///   The SPResourceClass starts with the following command:
    ///    &quot;C:\Bin\SPResourceClassGenerator.exe&quot; /util:SPResourceClass /keyNamespace:&quot;ElriFen.ListTransfer.Resource&quot; /class:&quot;ElriFenListTransferCopyItemPageRes&quot; /directoryPath:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resource&quot; /filePath:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resource\ElriFenListTransferCopyItemPageRes.cs&quot; /language:&quot;cs&quot; /res:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resources\ElriFenListTransferCopyItemPageRes.xml&quot; /collectRes:&quot;C:\Projects\ElriFen.ListTransfer\ElriFen.ListTransfer\Resources&quot;.
    ///    Please do not update the class manually. The resource class will be updated automatically after solution building.
    /// </summary>
    internal class ElriFenListTransferCopyItemPageRes {
        /// <summary>
        /// Same lookup pattern as ElriFenListTransferRes, but keys resolve from the
        /// ElriFenListTransferCopyItemPageRes resource file.
        /// </summary>
        private static readonly string ResourceFormat = "$Resources:{0}";
        
        /// <summary>
        /// Specifies the CultureInfo id according to which the resource should be localized in our case it is en-us.
        /// </summary>
        private static uint cid
        {
            // Culture comes from the current request's UI culture on every read.
            get { return (uint)System.Globalization.CultureInfo.CurrentUICulture.LCID; }
        }
        
        /// <summary>
        /// Name of the resource file
        /// </summary>
        private static string fileName = "ElriFenListTransferCopyItemPageRes";
        
        /// <summary>
        /// Gets a specific resource by resourceKey and cultureId
        /// </summary>
        private static string GetText(string resourceKey, uint cid) {
            // Builds the "$Resources:key" expression passed to SharePoint; "Next" becomes
            // "$Resources:Next".
            string resourceName = string.Format(ResourceFormat, resourceKey);
            // Resolves the key in this class's own resource file, so a key with the same name in
            // the other resource class can hold a different text.
            return SPUtility.GetLocalizedString(resourceName, ElriFenListTransferCopyItemPageRes.fileName, cid);
        }

        #region ResourcesProperties
        /// <summary>
        /// Looks up a localized string similar to Column Mapping
        /// </summary>
        internal static string ColumnMapDes 
        {
            get 
            {
                return GetText("ColumnMapDes", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Column Mapping
        /// </summary>
        internal static string ColumnMapTitle 
        {
            get 
            {
                return GetText("ColumnMapTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Attachments
        /// </summary>
        internal static string PerserveInfo_Attach 
        {
            get 
            {
                return GetText("PerserveInfo_Attach", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Item permissions
        /// </summary>
        internal static string PerserveInfo_ItemPermission 
        {
            get 
            {
                return GetText("PerserveInfo_ItemPermission", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Keep Selected Information in the target file.
        /// </summary>
        internal static string PerserveInfo_label1 
        {
            get 
            {
                return GetText("PerserveInfo_label1", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Version History
        /// </summary>
        internal static string PerserveInfo_VersionHistory 
        {
            get 
            {
                return GetText("PerserveInfo_VersionHistory", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select Preserve Information
        /// </summary>
        internal static string PreserveInfomationDes 
        {
            get 
            {
                return GetText("PreserveInfomationDes", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Preserve Information
        /// </summary>
        internal static string PreserveInfomationTitle 
        {
            get 
            {
                return GetText("PreserveInfomationTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select Target
        /// </summary>
        internal static string TargetDes 
        {
            get 
            {
                return GetText("TargetDes", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Targets
        /// </summary>
        internal static string TargetTitle 
        {
            get 
            {
                return GetText("TargetTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Default Location
        /// </summary>
        internal static string Target_DefaultLocation 
        {
            get 
            {
                return GetText("Target_DefaultLocation", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Complete/Update the selected information to ensure target file has correct &apos;Information&apos;. Until this is completed, the file might be unusable.
        /// </summary>
        internal static string Target_label1 
        {
            get 
            {
                return GetText("Target_label1", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to hello
        /// </summary>
        internal static string Target_TypeUrl 
        {
            get 
            {
                return GetText("Target_TypeUrl", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Document
        /// </summary>
        internal static string CopyDocumentTitle 
        {
            get 
            {
                return GetText("CopyDocumentTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Auto
        /// </summary>
        internal static string ColumnMap_Auto 
        {
            get 
            {
                return GetText("ColumnMap_Auto", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Manually
        /// </summary>
        internal static string ColumnMap_Manually 
        {
            get 
            {
                return GetText("ColumnMap_Manually", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to By tree
        /// </summary>
        internal static string Target_TypeTree 
        {
            get 
            {
                return GetText("Target_TypeTree", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to By URL
        /// </summary>
        internal static string Target_TypeUrl_Check 
        {
            get 
            {
                return GetText("Target_TypeUrl_Check", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Source Columns
        /// </summary>
        internal static string SourceColumns 
        {
            get 
            {
                return GetText("SourceColumns", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target Columns
        /// </summary>
        internal static string TargetColumns 
        {
            get 
            {
                return GetText("TargetColumns", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to You can not map two or more source columns to the same target column.
        /// </summary>
        internal static string ColumnMappingDuplicateTargetField 
        {
            get 
            {
                return GetText("ColumnMappingDuplicateTargetField", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move Document
        /// </summary>
        internal static string MoveDocumentTitle 
        {
            get 
            {
                return GetText("MoveDocumentTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target Column
        /// </summary>
        internal static string TargetFieldOptionCaption 
        {
            get 
            {
                return GetText("TargetFieldOptionCaption", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Metadata
        /// </summary>
        internal static string PerserveInfo_Metadata 
        {
            get 
            {
                return GetText("PerserveInfo_Metadata", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Complete
        /// </summary>
        internal static string CopyProgress_Complete 
        {
            get 
            {
                return GetText("CopyProgress_Complete", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copying Document
        /// </summary>
        internal static string CopyProgress_Status 
        {
            get 
            {
                return GetText("CopyProgress_Status", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to the copy action will stop and not complete. Are you sure you want to stop the copy process and close the window? 
        /// </summary>
        internal static string CopyProgress_Warning 
        {
            get 
            {
                return GetText("CopyProgress_Warning", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Overwrite
        /// </summary>
        internal static string TargetOverwrite 
        {
            get 
            {
                return GetText("TargetOverwrite", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Cancel
        /// </summary>
        internal static string Cancel 
        {
            get 
            {
                return GetText("Cancel", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Complete. Click OK to return to target list.
        /// </summary>
        internal static string CopyProgress_Comfirm 
        {
            get 
            {
                return GetText("CopyProgress_Comfirm", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to OK
        /// </summary>
        internal static string OK 
        {
            get 
            {
                return GetText("OK", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy Complete
        /// </summary>
        internal static string Complete 
        {
            get 
            {
                return GetText("Complete", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Processing
        /// </summary>
        internal static string Processing 
        {
            get 
            {
                return GetText("Processing", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Expand
        /// </summary>
        internal static string Expand 
        {
            get 
            {
                return GetText("Expand", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Please Select a Target List.
        /// </summary>
        internal static string NeedTargetListSelected 
        {
            get 
            {
                return GetText("NeedTargetListSelected", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copy
        /// </summary>
        internal static string Copy 
        {
            get 
            {
                return GetText("Copy", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move
        /// </summary>
        internal static string Move 
        {
            get 
            {
                return GetText("Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Collapse
        /// </summary>
        internal static string Collapse 
        {
            get 
            {
                return GetText("Collapse", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Target has a site column type &apos;{0}&apos; not support by source.
        /// </summary>
        internal static string ToolTip_MetaData_Disable 
        {
            // Same key as in ElriFenListTransferRes; slot {0} holds the column type name.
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
        /// Looks up a localized string similar to Copy Wizard
        /// </summary>
        internal static string CopyItemTitle 
        {
            get 
            {
                return GetText("CopyItemTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Move Wizard
        /// </summary>
        internal static string MoveItemTitle 
        {
            get 
            {
                return GetText("MoveItemTitle", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Moving Items
        /// </summary>
        internal static string MoveProgress_Status 
        {
            get 
            {
                return GetText("MoveProgress_Status", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select Target
        /// </summary>
        internal static string TargetDes_Move 
        {
            get 
            {
                return GetText("TargetDes_Move", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select an Item
        /// </summary>
        internal static string SelectItem 
        {
            // Keys are looked up by the exact text given, so renaming a property does not change
            // which resource entry it reads.
            get 
            {
                return GetText("SelectItem", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Select an Item Wizard
        /// </summary>
        internal static string SelectItem_Title 
        {
            get 
            {
                return GetText("SelectItem_Title", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Go to target
        /// </summary>
        internal static string GoToTarget 
        {
            get 
            {
                return GetText("GoToTarget", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to This operation does not allow operating on folders, please select an item.
        /// </summary>
        internal static string SelectItem_Error 
        {
            get 
            {
                return GetText("SelectItem_Error", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Please select Item that need to transfer.
        /// </summary>
        internal static string SelectItem_File 
        {
            get 
            {
                return GetText("SelectItem_File", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Copying items
        /// </summary>
        internal static string CopyProgress_Status_Items 
        {
            get 
            {
                return GetText("CopyProgress_Status_Items", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Moving Items
        /// </summary>
        internal static string MoveProgress_Status_Items 
        {
            get 
            {
                return GetText("MoveProgress_Status_Items", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Next
        /// </summary>
        internal static string Next 
        {
            get 
            {
                return GetText("Next", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Name
        /// </summary>
        internal static string Name 
        {
            get 
            {
                return GetText("Name", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Prev
        /// </summary>
        internal static string Prev 
        {
            get 
            {
                return GetText("Prev", cid);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to Title
        /// </summary>
        internal static string Title 
        {
            get 
            {
                return GetText("Title", cid);
            }
        }
        #endregion
    }
}
