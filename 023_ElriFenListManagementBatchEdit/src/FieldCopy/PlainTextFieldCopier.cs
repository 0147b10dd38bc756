/*
 * Copies a plain multi-line text value unchanged to Note, File or DiscussionColumnFullName targets
 * and ignores every other target type.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class PlainTextFieldCopier : FieldCopier
    {
        public PlainTextFieldCopier() : base() { }
        public PlainTextFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public PlainTextFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        public override void Copy()
        {
            // The raw stored value is assigned, not display text. A read that fails in the try
            // below leaves sFieldValue null, which for a File target counts as empty.
            if (TargetField.Type == SPFieldType.Note || TargetField.Type == SPFieldType.File
                || TargetField.TypeAsString == DiscussionColumnFullName)
            {
                string sFieldValue = null;
                try
                {
                    sFieldValue = Convert.ToString(SourceListItem[SourceField.InternalName]);
                }
                catch (Exception) { }
                // An empty value throws EmptyFileNameException for file targets only.
                if (TargetField.Type == SPFieldType.File && string.IsNullOrEmpty(sFieldValue))
                {
                    throw new EmptyFileNameException();
                }
                TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
            }
        }
    }
}
