using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Implements copier for choice field with various target types.
    /// </summary>
    public class ChoiceFieldCopier : FieldCopier
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the ChoiceFieldCopier class.
        /// </summary>
        public ChoiceFieldCopier()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ChoiceFieldCopier class.
        /// </summary>
        /// <param name="listItem">List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public ChoiceFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ChoiceFieldCopier class.
        /// </summary>
        /// <param name="sourceListItem">Source List item where field is copied within list.</param>
        /// <param name="targetListItem">Target List item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public ChoiceFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }
        #endregion

        /// <summary>
        /// Make copy of field based on configured source and target fields.
        /// </summary>
        public override void Copy()
        {
            // Target types not listed here are silently left unchanged.
            switch (this.TargetField.Type)
            {
                case SPFieldType.Invalid:
                    if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.InternalCopy();
                    }

                    break;
                case SPFieldType.Text:
                case SPFieldType.Note: // multiline
                    // Text targets get the edit form of the value rather than the raw stored
                    // object.
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceField.GetFieldValueForEdit(this.SourceListItem[this.SourceField.InternalName]);
                    break;
                case SPFieldType.MultiChoice:
                case SPFieldType.Choice:
                case SPFieldType.OutcomeChoice:
                    // Raw value is copied across choice kinds without checking it against the
                    // target's choice list.
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
                    break;
                case SPFieldType.File:
                    {
                        string sourceFieldName = null;

                        try
                        {
                            sourceFieldName = Convert.ToString(this.SourceListItem[this.SourceField.InternalName]);
                        }
                        catch (Exception)
                        {
                        }

                        // An empty choice would give an empty file name, so the copy is stopped
                        // with EmptyFileNameException.
                        if (string.IsNullOrEmpty(sourceFieldName))
                        {
                            throw new EmptyFileNameException();
                        }

                        this.InternalCopy();
                        break;
                    }
            }
        }

        /// <summary>
        /// Can copy.
        /// </summary>
        /// <param name="sourceField">Source field where copying from.</param>
        /// <param name="targetField">Target field where copying to.</param>
        /// <returns>True or False indicator.</returns>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;
            if (sourceField.Type == SPFieldType.Choice ||
                sourceField.Type == SPFieldType.OutcomeChoice)
            {
                switch (targetField.Type)
                {
                    // Every choice target is accepted whether or not it allows fill-in values,
                    // unlike the other copiers.
                    case SPFieldType.Choice:
                        result = true;
                        break;

                    case SPFieldType.MultiChoice:
                        result = true;
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                    case SPFieldType.OutcomeChoice:
                        result = true;
                        break;

                    case SPFieldType.Invalid:
                        result = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }
    }
}
