/*
 * Copies a field's value into the target only when the target is a Text or Note field, converting
 * it through the source field's GetFieldValueAsText; other target types are left as they are.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// Text field syncer
    /// </summary>
    public class TextFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a new instance of the TextFieldSyncer class.
        /// </summary>
        public TextFieldSyncer() { }

        public TextFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note)
            {
                TargetItem[TargetField.InternalName]
                    = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
            }
        }
    }
}
