/*
 * Copies a source field's display text into a target field by internal name, writing only when it
 * differs from the target's current value as a string; any exception while reading or writing is
 * caught and discarded, so Sync returns normally.
 */
using Microsoft.SharePoint;
using System;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class TextToTextSyncHandler : ItemSyncHandler
    {
        public TextToTextSyncHandler()
        {
        }
        public TextToTextSyncHandler(SPField sourceField, SPField targetField) : base(sourceField, targetField)
        {
        }
        public override void Sync(SPListItem sourceItem, SPListItem targetItem)
        {
            try
            {
                string newValue = base.SourceField.GetFieldValueAsText(sourceItem[base.SourceField.InternalName]);
                if (newValue != System.Convert.ToString(targetItem[base.TargetField.InternalName]))
                {
                    targetItem[base.TargetField.InternalName] = newValue;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
