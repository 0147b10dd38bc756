/*
 * Copies a single-line text value into a multi-line note field, using the source field's display
 * text. The target is assigned only when the text differs, and any exception is caught, leaving
 * the target value as it was.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class TextToNoteSyncHandler : ItemSyncHandler
    {
        /// <summary>
        /// Leaves SourceField and TargetField as the base class initializes them.
        /// </summary>
        public TextToNoteSyncHandler() { }

        public TextToNoteSyncHandler(SPField sourceField, SPField targetField) : base(sourceField, targetField) { }

        public override void Sync(SPListItem sourceItem, SPListItem targetItem)
        {
            try
            {
                string value = SourceField.GetFieldValueAsText(sourceItem[SourceField.InternalName]);
                if (value != Convert.ToString(targetItem[TargetField.InternalName]))
                {
                    targetItem[TargetField.InternalName] = value;
                }
            }
            catch (Exception)
            {}
        }
    }
}
