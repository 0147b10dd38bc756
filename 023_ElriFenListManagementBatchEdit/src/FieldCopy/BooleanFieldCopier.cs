/*
 * Copies a yes/no field value on a list item into a target field, and the target's type decides
 * how. A Boolean target takes the raw value, text-like targets go through the base InternalCopy,
 * and choice targets are written only when they allow fill-in values. CanCopy answers the same
 * question in advance from the two field definitions and returns false for any source that is not
 * Boolean. Copy does nothing when the target type is not one of its cases.
 */
namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    using System;
    using Microsoft.SharePoint;
    public class BooleanFieldCopier : FieldCopier
    {
        public BooleanFieldCopier()
        {
        }

        public BooleanFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        public BooleanFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        public override void Copy()
        {
            switch (TargetField.Type)
            {
                case SPFieldType.Boolean:
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    this.InternalCopy();
                    break;
                case SPFieldType.Choice:
                    // A choice target without fill-in values is skipped without an error, which
                    // matches the false that CanCopy returns for it.
                    if (((SPFieldChoice)this.TargetField).FillInChoice)
                    {
                        this.InternalCopy();
                    }
                    break;
                case SPFieldType.MultiChoice:
                    if (((SPFieldMultiChoice)this.TargetField).FillInChoice)
                    {
                        this.InternalCopy();
                    }
                    break;
                case SPFieldType.File:
                    // Check whether it is the empty file name.
                    string fileName = null;
                    // Any read or conversion error is ignored, so the value counts as empty and
                    // EmptyFileNameException is raised in place of the caught exception.
                    try
                    {
                        fileName = Convert.ToString(SourceListItem[SourceField.InternalName]);
                    }
                    catch (Exception)
                    {
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new EmptyFileNameException();
                    }
                    else
                    {
                        InternalCopy();
                    }

                    break;
                // Only the custom type named by DiscussionColumnFullName is written; any other
                // invalid-typed field is left as it is.
                case SPFieldType.Invalid:
                    if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.InternalCopy();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true only for a Boolean source paired with a text, note, Boolean, fill-in choice
        /// or discussion target; for example, a Boolean source with a choice target that lacks
        /// fill-in gives false.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;

            if (sourceField.Type == SPFieldType.Boolean)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.Boolean:
                        canCopy = true;
                        break;
                    case SPFieldType.Choice:
                        canCopy = ((SPFieldChoice)targetField).FillInChoice;
                        break;
                    case SPFieldType.MultiChoice:
                        canCopy = ((SPFieldMultiChoice)targetField).FillInChoice;
                        break;
                    case SPFieldType.Invalid:
                        canCopy = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                }
            }

            return canCopy;
        }
    }
}
