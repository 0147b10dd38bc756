/*
 * Maps an integer source field onto a target field of a compatible type, choosing the conversion
 * from the target field's type; targets of any other type are left unchanged.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// Integer field syncer
    /// </summary>
    public class IntegerFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a new instance of the IntegerFieldSyncer class.
        /// </summary>
        public IntegerFieldSyncer() { }

        public IntegerFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }

        public override void Sync()
        {
            switch (TargetField.Type)
            {
                case SPFieldType.Integer:
                    TargetItem[TargetField.InternalName]
                        = SourceItem[SourceField.InternalName];
                    break;
                case SPFieldType.Currency:
                case SPFieldType.Number:
                    TargetItem[TargetField.InternalName]
                        = Convert.ToDouble(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    // Text and Note targets get the value as the source field would display it.
                    TargetItem[TargetField.InternalName]
                        = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    break;
                default:
                    break;
            }
        }
    }
}
