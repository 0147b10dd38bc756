/*
 * Copies a single-line text value. Text-like targets receive the source's display text, and File
 * targets go through the base InternalCopy once the value is known to be non-empty. CanCopy lists
 * the targets offered for a Text source, and LookupFieldCopier also uses this copier with a
 * lookup-list item as its source.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class TextFieldCopier : FieldCopier
    {
        public TextFieldCopier() : base() { }
        public TextFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public TextFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        public override void Copy()
        {
            if (TargetField.Type == SPFieldType.Note
                || TargetField.Type == SPFieldType.Text
                || (TargetField.Type == SPFieldType.Choice && (TargetField as SPFieldChoice).FillInChoice)
                || (TargetField.Type == SPFieldType.MultiChoice && (TargetField as SPFieldMultiChoice).FillInChoice)
                || TargetField.TypeAsString == DiscussionColumnFullName)
            {
                // GetFieldValueAsText gives the source column's display form, so the target gets
                // text rather than the raw stored object.
                TargetListItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceListItem[SourceField.InternalName]);
            }
            else if (TargetField.Type == SPFieldType.File)
            {
                string sFieldValue = null;
                try
                {
                    sFieldValue = Convert.ToString(SourceListItem[SourceField.InternalName]);
                }
                catch (Exception) { }
                if (string.IsNullOrEmpty(sFieldValue))
                {
                    throw new EmptyFileNameException();
                }
                else
                {
                    this.InternalCopy();
                }
            }
        }

        /// <summary>
        /// A Text source pairs with Text, Note, fill-in Choice and MultiChoice,
        /// DiscussionColumnFullName and File targets; Integer, DateTime, Counter and any other
        /// target return false.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;
            if (sourceField.Type == SPFieldType.Text)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Integer:
                    case SPFieldType.DateTime:
                    case SPFieldType.Counter:
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                        result = true;
                        break;

                    case SPFieldType.Choice:
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;

                    case SPFieldType.Invalid:
                        result = (targetField.TypeAsString == DiscussionColumnFullName);
                        break;

                    default:
                        if (targetField.Type == SPFieldType.File)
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
