/*
 * Copies an enhanced rich text column's stored value, markup included, without converting it. The
 * copy happens only when the target is a note or discussion column and
 * GetMultipleLineTextFieldType classifies the target's settings as enhanced rich text. Any other
 * target is left unchanged.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class EnhancedRichTextFieldCopier : FieldCopier
    {
        public EnhancedRichTextFieldCopier()
            :base()
        {
        }

        public EnhancedRichTextFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        { }

        public EnhancedRichTextFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        public override void Copy()
        {
            if (TargetField.Type == SPFieldType.Note || TargetField.TypeAsString == DiscussionColumnFullName)
            {
                if (FieldCopier.GetMultipleLineTextFieldType(TargetField as SPFieldMultiLineText) == Model.MultipleLineTextType.EnhancedRichText)
                {
                    // The raw value is assigned here rather than its text form, so the formatting
                    // survives.
                    TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                }
            }
        }
    }
}
