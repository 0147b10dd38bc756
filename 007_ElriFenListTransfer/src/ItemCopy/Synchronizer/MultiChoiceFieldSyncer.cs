/*
 * Copies a multi-choice column value from a source item to a target item. The form depends on the
 * target field's type: a multi-choice target gets the stored value as is, and a single- or
 * multi-line text target gets the source field's edit-form text. Any other target type is left
 * untouched.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class MultiChoiceFieldSyncer : FieldSyncer
    {
        public MultiChoiceFieldSyncer()
        {
            
        }

        public MultiChoiceFieldSyncer(SPListItem sourceItem, SPField sourceField,
            SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField,targetItem,targetField)
        {
            
        }

        public override  void Sync()
        {
            switch (TargetField.Type)
            {
                case SPFieldType.MultiChoice:
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    TargetItem[TargetField.InternalName] =SourceField.GetFieldValueForEdit(SourceItem[SourceField.InternalName]);
                    break;
                default:
                    break;
            }
        }

    }
}
