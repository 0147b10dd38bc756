/*
 * Copies a multi-line text column by handing it to the copier for the source's text mode: plain,
 * rich or enhanced rich text. Copy picks that copier from the source field's mode. CanCopy allows
 * a target only when it can hold that mode, so formatting never passes into a Note target of a
 * plainer mode.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class NoteFieldCopier : FieldCopier
    {
        public NoteFieldCopier() : base() { }
        public NoteFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public NoteFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        public override void Copy()
        {
            SPFieldMultiLineText sourceNoteField = SourceField as SPFieldMultiLineText;
            // A mode outside the three cases matches no branch, and Copy writes nothing.
            MultipleLineTextType sourceFieldType = GetMultipleLineTextFieldType(sourceNoteField);
            switch (sourceFieldType)
            {
                case MultipleLineTextType.PlainText:
                    // Both the source and the target item are passed, so the column may be copied
                    // between two items.
                    FieldCopier fieldCopier = new PlainTextFieldCopier(SourceListItem, TargetListItem, SourceField, TargetField);
                    fieldCopier.Copy();
                    break;

                case MultipleLineTextType.RichText:
                    // The rich and enhanced copiers get the source already cast to
                    // SPFieldMultiLineText; the plain copier gets it as an SPField.
                    fieldCopier = new RichTextFieldCopier(SourceListItem, TargetListItem, sourceNoteField, TargetField);
                    fieldCopier.Copy();
                    break;

                case MultipleLineTextType.EnhancedRichText:
                    fieldCopier = new EnhancedRichTextFieldCopier(SourceListItem, TargetListItem, sourceNoteField, TargetField);
                    fieldCopier.Copy();
                    break;
            }
        }

        /// <summary>
        /// Plain text may go to any Note target, rich text only to rich or enhanced rich text Note
        /// targets, and enhanced rich text only to enhanced rich text Note targets. Each mode may
        /// also go to a DiscussionColumnFullName target. All other targets, including Text and
        /// File, return false, and so does rich text into a plain text Note.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;
            if (sourceField.Type == SPFieldType.Note)
            {
                MultipleLineTextType sourceFieldType = GetMultipleLineTextFieldType(sourceField as SPFieldMultiLineText);
                switch (sourceFieldType)
                {
                    case MultipleLineTextType.PlainText:
                        if (targetField.Type == SPFieldType.Note || targetField.TypeAsString == DiscussionColumnFullName)
                        {
                            result = true;
                        }
                        break;

                    case MultipleLineTextType.RichText:
                        if (targetField.Type == SPFieldType.Note)
                        {
                            MultipleLineTextType targetFieldType = GetMultipleLineTextFieldType(targetField as SPFieldMultiLineText);
                            if (targetFieldType == MultipleLineTextType.RichText || targetFieldType == MultipleLineTextType.EnhancedRichText)
                            {
                                result = true;
                            }
                        }
                        else if (targetField.TypeAsString == DiscussionColumnFullName)
                        {
                            result = true;
                        }
                        break;

                    case MultipleLineTextType.EnhancedRichText:
                        if (targetField.Type == SPFieldType.Note)
                        {
                            if (GetMultipleLineTextFieldType(targetField as SPFieldMultiLineText) == MultipleLineTextType.EnhancedRichText)
                            {
                                result = true;
                            }
                        }
                        else if (targetField.TypeAsString == DiscussionColumnFullName)
                        {
                            result = true;
                        }
                        break;
                }
            }
            return result;
        }
    }
}
