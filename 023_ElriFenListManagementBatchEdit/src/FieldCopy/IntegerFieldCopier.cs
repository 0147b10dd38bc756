using System;
using System.Linq;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// This class is to copy the integer type of value
    /// </summary>
    public class IntegerFieldCopier : FieldCopier
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IntegerFieldCopier()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="listItem">copy value form and paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public IntegerFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }


        /// <summary>
        /// construtor
        /// </summary>
        /// <param name="sourceListItem">copy value form this item</param>
        /// <param name="targetListItem">paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public IntegerFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        #endregion

        #region FieldCopier members

        /// <summary>
        /// paste value  from this.source to this.taget
        /// </summary>
        public override void Copy()
        {
            //string field name  which can be copyable 
            switch (this.TargetField.Type)
            {
                // The raw value is passed through unchanged, so an empty source clears the target.
                case SPFieldType.Integer:
                    this.TargetListItem[this.TargetField.InternalName] =
                        this.SourceListItem[this.SourceField.InternalName];
                    break;
                case SPFieldType.Number:
                    this.TargetListItem[this.TargetField.InternalName] =
                        this.SourceListItem[this.SourceField.InternalName] == null
                            ? null
                            : (object)Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]);
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    this.TargetListItem[this.TargetField.InternalName] =
                        this.SourceField.GetFieldValueAsText(this.SourceListItem[this.SourceField.InternalName]);
                    break;
                case SPFieldType.File:
                    //validate the file name is valid 
                    string filename = null;
                    try
                    {
                        // A value that cannot be turned into a string is treated the same as an
                        // empty one and leads to the exception below.
                        filename = Convert.ToString(this.SourceListItem[this.SourceField.InternalName]);
                    }
                    catch (Exception)
                    {
                    }

                    if (string.IsNullOrEmpty(filename))
                    {
                        // An item's file name cannot be blanked, so an empty source stops this
                        // copy before anything is written.
                        throw new EmptyFileNameException();
                    }
                    InternalCopy();
                    break;
                case SPFieldType.Choice:
                    // Choice derives from SPFieldMultiChoice, which is where FillInChoice lives;
                    // without fill-in allowed, a number would not match any defined choice, so
                    // nothing is written.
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
                // Columns whose type is not a built-in one report Invalid and are told apart by
                // TypeAsString.
                case SPFieldType.Invalid:
                    //if the target field is Announcements column
                    if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.InternalCopy();
                    }
                    break;
            }
        }

        #endregion

        #region static method

        /// <summary>
        /// check current two fields can paste value 
        /// </summary>
        /// <param name="sourceField">the field which content will be copyed </param>
        /// <param name="targetField">the field which content will be paste</param>
        /// <returns>trur if value can be copy,false invalid</returns>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;
            // Only integer sources are accepted here; any other source type returns false whatever
            // the target is.
            if (sourceField.Type == SPFieldType.Integer)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Text:
                    case SPFieldType.Number:
                    case SPFieldType.Note:
                    case SPFieldType.Integer:
                        canCopy = true;
                        break;
                    case SPFieldType.Choice:
                        // Same rule as in Copy: a choice target accepts the value only when
                        // fill-in choices are allowed.
                        canCopy = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.MultiChoice:
                        canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;
                    case SPFieldType.Invalid:
                        canCopy = (targetField.TypeAsString == DiscussionColumnFullName);
                        break;

                }

            }
            return canCopy;
        }

        #endregion
    }
}
