/*
 * Copies a list item's file name from the source's FileLeafRef field into a target field; Sync
 * uses the items and fields given to the base FieldSyncer constructor, writes only into TargetItem
 * and does nothing for any other source field.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// File field syncer
    /// </summary>
    public class FileFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a new instance of the FileFieldSyncer class.
        /// </summary>
        public FileFieldSyncer() { }
        public FileFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            if (SourceField.InternalName == "FileLeafRef")
            {
                // The item's Name is the fallback for items without a file; when a file exists,
                // File.Name is used instead.
                string fileName = SourceItem.Name;
                if (SourceItem.File != null)
                {
                    fileName = SourceItem.File.Name;
                }
                switch (TargetField.Type)
                {
                    case SPFieldType.File:
                        // A File target gets the raw source value only when both fields share the
                        // same internal name; otherwise nothing is written.
                        if (TargetField.InternalName == SourceField.InternalName)
                        {
                            TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                        }
                        break;
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                        TargetItem[TargetField.InternalName] = fileName;
                        break;
                    default:
                        break;
                }
            }

        }
    }
}
