/*
 * Copies a number field value into a Number, Currency, Text or Note target field. Any other target
 * type is ignored.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Common;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class NumberFieldSyncer : FieldSyncer
    {
        public NumberFieldSyncer()
        { }

        public NumberFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        { }

        public override void Sync()
        {
            // A null source value returns early, so the target keeps whatever value it already
            // had.
            if (SourceItem[SourceField.InternalName] == null)
            {
                return;
            }

            switch (TargetField.Type)
            {
                case SPFieldType.Number:
                case SPFieldType.Currency:
                    // Number and Currency targets both receive a double converted from the stored
                    // value.
                    TargetItem[TargetField.InternalName] = Convert.ToDouble(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    // Text targets get the source field's own display text for the value, not a
                    // raw number conversion.
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    break;
                default:
                    break;
            }
        }
    }
}
