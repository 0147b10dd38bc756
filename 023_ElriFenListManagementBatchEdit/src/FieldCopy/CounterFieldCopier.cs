using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Implements field copier for Counter field.
    /// </summary>
    public class CounterFieldCopier : FieldCopier
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the CounterFieldCopier class.
        /// </summary>
        public CounterFieldCopier()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CounterFieldCopier class.
        /// </summary>
        /// <param name="listItem">List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CounterFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CounterFieldCopier class.
        /// </summary>
        /// <param name="sourceListItem">Source List item where field is copied within list.</param>
        /// <param name="targetListItem">Target List item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CounterFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }
        #endregion

        /// <summary>
        /// Make copy of field based on configured source and target fields.
        /// </summary>
        public override void Copy()
        {
            switch (this.TargetField.Type)
            {
                case SPFieldType.Number:
                    // Raw counter value is written as it is; Number columns accept the integer id.
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    this.InternalCopy();
                    break;
                case SPFieldType.Choice:
                    // Counter values are rarely among the defined choices, so only choice columns
                    // that allow fill-in values accept them.
                    if ((this.TargetField as SPFieldChoice).FillInChoice)
                    {
                        this.InternalCopy();
                    }

                    break;
                case SPFieldType.MultiChoice:
                    if ((this.TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        this.InternalCopy();
                    }

                    break;
                case SPFieldType.Invalid:
                    if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.InternalCopy();
                    }

                    break;
                case SPFieldType.File:
                    {
                        string sourceFieldName = null;

                        try
                        {
                            // Any read failure is swallowed and ends in the empty-name exception
                            // below, so a missing value and an unreadable one fail the same way.
                            sourceFieldName = Convert.ToString(this.SourceListItem[this.SourceField.InternalName]);
                        }
                        catch (Exception)
                        {
                        }

                        if (string.IsNullOrEmpty(sourceFieldName))
                        {
                            throw new EmptyFileNameException();
                        }

                        this.InternalCopy();
                        break;
                    }
                // break if the target field is of any other type
                default:
                    break;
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
            var result = false;

            if (sourceField.Type == SPFieldType.Counter)
            {
                // Currency and Integer targets are refused; only Number takes the counter
                // unchanged as a number.
                switch (targetField.Type)
                {
                    case SPFieldType.Number:
                        result = true;
                        break;

                    case SPFieldType.Choice:
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                        result = true;
                        break;

                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;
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
