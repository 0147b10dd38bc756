using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Implements copier for currency field with various target types.
    /// </summary>
    public class CurrencyFieldCopier : FieldCopier
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the CurrencyFieldCopier class.
        /// </summary>
        public CurrencyFieldCopier()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CurrencyFieldCopier class.
        /// </summary>
        /// <param name="listItem">List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CurrencyFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CurrencyFieldCopier class.
        /// </summary>
        /// <param name="sourceListItem">Source List item where field is copied within list.</param>
        /// <param name="targetListItem">Target List item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CurrencyFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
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
                case SPFieldType.Currency:
                    // An empty source currency clears the target rather than setting it to 0.
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName] == null ? (object)null : Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]);
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    // Amount is formatted with the target web's UI culture and currency locale, so
                    // the text depends on target site settings, not on the source column's format.
                    this.TargetListItem[this.TargetField.InternalName] = SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
                    break;

                case SPFieldType.Choice:
                    // Choice columns take the formatted currency text and only when fill-in values
                    // are allowed, since it rarely matches a defined choice.
                    if ((this.TargetField as SPFieldChoice).FillInChoice)
                    {
                        // in order NOT to lose language-agnostic source data, let's avoid using SourceField.GetFieldValueForEdit()
                        this.TargetListItem[this.TargetField.InternalName] = SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
                    }

                    break;
                case SPFieldType.MultiChoice:
                    if ((this.TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        this.TargetListItem[this.TargetField.InternalName] = SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
                    }

                    break;
                case SPFieldType.Invalid:
                    if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.TargetListItem[this.TargetField.InternalName] = SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
                    }

                    break;
                case SPFieldType.File:
                    {
                        string sourceFieldName = null;

                        try
                        {
                            // Formatting is tried first only to detect an empty result; failures
                            // are swallowed and turn into EmptyFileNameException.
                            sourceFieldName = this.SourceListItem[this.SourceField.InternalName] == null ? null : SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
                        }
                        catch (Exception)
                        {
                        }

                        if (string.IsNullOrEmpty(sourceFieldName))
                        {
                            throw new EmptyFileNameException();
                        }

                        // Value is converted and formatted a second time here; a null source has
                        // already been rejected by the empty-name check above.
                        this.TargetListItem[this.TargetField.InternalName] = SPFieldCurrency.GetFieldValueAsText(Convert.ToDouble(this.SourceListItem[this.SourceField.InternalName]), this.TargetListItem.ParentList.ParentWeb.UICulture, this.TargetListItem.ParentList.ParentWeb.CurrencyLocaleID, SPNumberFormatTypes.Automatic);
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
            bool result = false;

            if (sourceField.Type == SPFieldType.Currency)
            {
                // Number targets are refused; only Currency gets the numeric value, every other
                // accepted target gets the formatted text.
                switch (targetField.Type)
                {
                    case SPFieldType.Currency:
                        result = true;
                        break;

                    case SPFieldType.Invalid:
                        result = targetField.TypeAsString == DiscussionColumnFullName;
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

                    default:
                        break;
                }
            }

            return result;
        }
    }
}
