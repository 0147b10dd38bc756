/*
 * Copies a document's file name into another column of a list item. Copy acts only when the source
 * is the FileLeafRef column. It reads the current name from a freshly fetched item, and a
 * non-empty value stored under a property-bag key of the target item may replace that name. It
 * then writes the name according to the target type: text-like targets get the name without its
 * last extension through CopyToText, and a File target that is the same column gets the raw source
 * value. CanCopy is the static check of which source and target types pair up.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class FileFieldCopier : FieldCopier
    {
        public FileFieldCopier() : base() { }
        public FileFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public FileFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        public override void Copy()
        {
            // Any other source column, even one of File type, makes Copy a no-op.
            if (SourceField.InternalName == "FileLeafRef")
            {
                // The item is fetched again from the target item's list by the source item's ID,
                // so File.Name is read from a new instance and not from SourceListItem.
                SPListItem refreshItem = TargetListItem.ParentList.GetItemById(SourceListItem.ID);
                string fileName = refreshItem.File.Name;
                if (TargetListItem.Properties["GarriRex_FileLeafRef_NewValue"] != null)
                {
                    object value = TargetListItem.Properties["GarriRex_FileLeafRef_NewValue"];
                    // The stored value is used only when it is non-empty and differs from the
                    // current name ignoring case, so "Report.docx" against a stored "report.DOCX"
                    // keeps the current name.
                    if (!string.IsNullOrEmpty(value.ToString()) && !fileName.Equals(value.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        fileName = value.ToString();
                    }
                }
                // Integer, DateTime and Counter targets, and any type not listed, are left
                // unchanged.
                switch (TargetField.Type)
                {
                    case SPFieldType.Integer:
                    case SPFieldType.DateTime:
                    case SPFieldType.Counter:
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                        CopyToText(fileName);
                        break;

                    case SPFieldType.Choice:
                        if ((TargetField as SPFieldChoice).FillInChoice)
                        {
                            CopyToText(fileName);
                        }
                        break;

                    case SPFieldType.MultiChoice:
                        if ((TargetField as SPFieldMultiChoice).FillInChoice)
                        {
                            CopyToText(fileName);
                        }
                        break;

                    case SPFieldType.Invalid:
                        if (TargetField.TypeAsString == DiscussionColumnFullName)
                        {
                            CopyToText(fileName);
                        }
                        break;

                    default:
                        // A File target is written only when it is the same column as the source,
                        // and it gets the raw source value, not the adjusted fileName. An
                        // unreadable or empty source value throws EmptyFileNameException before
                        // anything is written.
                        if (TargetField.Type == SPFieldType.File && TargetField.InternalName == SourceField.InternalName)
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
                            TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Cuts the text at the last dot, so "plan.v2.docx" is stored as "plan.v2" and a name with
        /// no dot, such as "README", is stored whole. A name that starts with its only dot, such as
        /// ".config", becomes the empty string.
        /// </summary>
        private void CopyToText(string value)
        {
            int lastDotIndex = value.LastIndexOf('.');
            if (lastDotIndex < 0)
            {
                lastDotIndex = value.Length;
            }
            TargetListItem[TargetField.InternalName] = value.Substring(0, lastDotIndex);
        }

        /// <summary>
        /// A File source pairs with Text and Note targets, with Choice and MultiChoice only when
        /// they allow fill-in values, with a DiscussionColumnFullName target and with any File
        /// target; every other pairing returns false.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;
            if (sourceField.Type == SPFieldType.File)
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
