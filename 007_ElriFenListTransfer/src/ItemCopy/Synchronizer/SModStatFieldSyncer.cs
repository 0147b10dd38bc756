/*
 * Copies the source value as display text into the target, and only when the target is a Text or
 * Note field; for any other target type Sync writes nothing.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// SModStat field syncer
    /// </summary>
    public class SModStatFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a new instance of the SModStatFieldSyncer class.
        /// </summary>
        public SModStatFieldSyncer() { }
        public SModStatFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note)
            {
                // GetFieldValueAsText formats the raw value by the source field's own rules, so
                // the target holds the text the source would show.
                TargetItem[TargetField.InternalName]
                    = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
            }
        }
    }
}
