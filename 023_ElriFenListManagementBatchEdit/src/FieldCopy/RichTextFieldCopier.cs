/*
 * Copies a rich text value unchanged, but only into a Note or DiscussionColumnFullName target
 * whose multi-line mode is rich or enhanced rich text.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class RichTextFieldCopier : FieldCopier
    {
        public RichTextFieldCopier() : base() { }
        public RichTextFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public RichTextFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        public override void Copy()
        {
            if (TargetField.Type == SPFieldType.Note || TargetField.TypeAsString == DiscussionColumnFullName)
            {
                MultipleLineTextType targetFieldType = GetMultipleLineTextFieldType(TargetField as SPFieldMultiLineText);

                // A plain text target fails this check and keeps its value, so no markup is
                // written into it, and no exception is raised.
                if (targetFieldType == MultipleLineTextType.RichText || targetFieldType == MultipleLineTextType.EnhancedRichText)
                {
                    TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                }
            }
        }
    }
}
