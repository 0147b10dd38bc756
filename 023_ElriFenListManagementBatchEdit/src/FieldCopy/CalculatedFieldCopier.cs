/*
 * Copies a calculated column's value into a target field, on the same list item or on another one,
 * converting the value according to the type the formula produces. The static CanCopy decides from
 * the two field definitions whether a pair of fields is accepted. Copy reads the source through
 * the base members SourceField and SourceListItem and writes into TargetListItem by the target's
 * internal name. For some targets it hands the work to the base InternalCopy. For date and yes/no
 * results it reads the raw stored value instead of the edit text. Copy only assigns values and
 * does not save the target item.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Implement field copier for calculated fields
    /// </summary>
    public class CalculatedFieldCopier : FieldCopier
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the CalculatedFieldCopier class.
        /// </summary>
        public CalculatedFieldCopier()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CalculatedFieldCopier class.
        /// </summary>
        /// <param name="listItem">List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CalculatedFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CalculatedFieldCopier class.
        /// </summary>
        /// <param name="sourceListItem">Source List Item where field is copied within list.</param>
        /// <param name="targetListItem">Target List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public CalculatedFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }
        #endregion

        /// <summary>
        /// Make copy of field based on configured source and target fields.
        /// </summary>
        public override void Copy()
        {
            // This assumes the source is a calculated column, which CanCopy requires; with any
            // other source field the cast gives null and the next line throws.
            SPFieldCalculated field = this.SourceField as SPFieldCalculated;
            // The edit-form text of the stored value is what the text, number and currency
            // branches write, and also what yes/no results write into text targets.
            string sourceFieldValue = field.GetFieldValueForEdit(this.SourceListItem[field.Id]);

            // Branching is on the formula's output type, not on the field type, so the same
            // calculated column can behave like text, number, date or yes/no; file and choice
            // targets branch on the target type instead.
            switch (this.TargetField.Type == SPFieldType.File || this.TargetField.Type == SPFieldType.Choice || this.TargetField.Type == SPFieldType.MultiChoice ? this.TargetField.Type : field.OutputType)
            {
                // A text result is written only into text, multi-line or discussion-column
                // targets; with any other target the target value is left unchanged.
                case SPFieldType.Text:
                    if (this.TargetField.Type == SPFieldType.Text ||
                        this.TargetField.Type == SPFieldType.Note ||
                        this.TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                    }

                    break;
                // A number result is written as its edit string. The discussion column reports
                // type Invalid, so TypeAsString is what tells it apart from other Invalid fields.
                case SPFieldType.Number:
                    switch (this.TargetField.Type)
                    {
                        case SPFieldType.Number:
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                            this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            break;
                        case SPFieldType.Invalid:
                            if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                            {
                                this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            }

                            break;
                    }

                    break;
                // This follows the same pattern as numbers: currency, text and multi-line targets
                // receive the edit string, and an Invalid target receives it only when it is the
                // discussion column.
                case SPFieldType.Currency:
                    switch (this.TargetField.Type)
                    {
                        case SPFieldType.Currency:
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                            this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            break;
                        case SPFieldType.Invalid:
                            if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                            {
                                this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            }

                            break;
                    }

                    break;
                case SPFieldType.DateTime:
                    {
                        // if source field is datetime type
                        // use the associated list item which has the correct representative values
                        sourceFieldValue = this.SourceListItem[field.Id] as string;
                        // The raw value is null when the calculated column holds nothing; in that
                        // case no target is touched.
                        if (null != sourceFieldValue)
                        {
                            // The raw value has the form "prefix;#value". For "x;#v" the split
                            // yields ["x","v"], and element 1 is taken. A raw string without ";#"
                            // would make this index throw.
                            sourceFieldValue = sourceFieldValue.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries)[1];
                            // The date is parsed from the XML date-time text kept after the
                            // prefix.
                            DateTime dateTimeFromDatabase = SPUtility.CreateSystemDateTimeFromXmlDataDateTimeFormat(sourceFieldValue);
                            // The web's calendar type sets the year range that can be shown. A
                            // date outside that range becomes an empty string for text targets and
                            // is skipped entirely for date targets.
                            short calendarType = this.SourceListItem.Web.RegionalSettings.CalendarType;
                            int calendarYearMin = SPUtility.GetCalendarYearMin(calendarType);
                            int calendarYearMax = SPUtility.GetCalendarYearMax(calendarType);
                            int year = dateTimeFromDatabase.Year;
                            if (year >= calendarYearMin && year <= calendarYearMax)
                            {
                                // The full date and time is kept only when the calculated column
                                // is set to show both; otherwise only the short date is used. Both
                                // forms follow the current thread culture.
                                if (field.DateFormat == SPDateTimeFieldFormatType.DateTime)
                                {
                                    sourceFieldValue = dateTimeFromDatabase.ToString();
                                }
                                else
                                {
                                    sourceFieldValue = dateTimeFromDatabase.ToShortDateString();
                                }
                            }
                            else
                            {
                                sourceFieldValue = string.Empty;
                            }

                            switch (this.TargetField.Type)
                            {
                                case SPFieldType.DateTime:
                                    if (year >= calendarYearMin && year <= calendarYearMax)
                                    {
                                        // A date target receives the DateTime object itself, so no
                                        // culture formatting is applied.
                                        this.TargetListItem[this.TargetField.InternalName] = dateTimeFromDatabase;
                                    }

                                    break;
                                case SPFieldType.Note:
                                case SPFieldType.Text:
                                    // The target is written only when its current text differs.
                                    // Convert.ToString turns a null target into "", so an
                                    // out-of-range date leaves an empty target as it is.
                                    if (sourceFieldValue != Convert.ToString(this.TargetListItem[this.TargetField.InternalName]))
                                    {
                                        this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                                    }

                                    break;
                                // Every Invalid-typed target takes this branch; unlike the other
                                // branches, it does not check TypeAsString.
                                case SPFieldType.Invalid:
                                    if (sourceFieldValue != Convert.ToString(this.TargetListItem[this.TargetField.InternalName]))
                                    {
                                        this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                                    }

                                    break;
                            }
                        }

                        break;
                    }

                case SPFieldType.Boolean:
                    ////if there is actually a value from the calculated field matches the value of the target field, there's no need to copy
                    switch (this.TargetField.Type)
                    {
                        // A yes/no target needs the raw stored value rather than the edit text.
                        // The part after ";#" equal to "1" gives true and anything else gives
                        // false: "x;#1" → true, "x;#0" → false.
                        case SPFieldType.Boolean:
                            sourceFieldValue = this.SourceListItem[field.Id] as string;
                            if (null != sourceFieldValue)
                            {
                                sourceFieldValue = sourceFieldValue.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue == "1";
                            }

                            break;
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                            // Text targets get the edit string from the start of Copy, and only
                            // when it differs from what the target already holds.
                            if (sourceFieldValue != Convert.ToString(this.TargetListItem[this.TargetField.InternalName]))
                            {
                                this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            }

                            break;
                        case SPFieldType.Invalid:
                            if (this.TargetField.TypeAsString == DiscussionColumnFullName)
                            {
                                this.TargetListItem[this.TargetField.InternalName] = sourceFieldValue;
                            }

                            break;
                    }

                    break;
                // The switch reaches this branch because of the target type, not the formula
                // result. Read errors are swallowed, so a failed read counts as an empty name and
                // raises EmptyFileNameException before InternalCopy runs.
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

                        if (string.IsNullOrEmpty(sourceFieldName))
                        {
                            throw new EmptyFileNameException();
                        }

                        this.InternalCopy();
                        break;
                    }

                case SPFieldType.Choice:
                    // A choice target is filled only when it allows fill-in values; otherwise the
                    // target keeps its value.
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
                // These types, and any output type not handled above, leave the target untouched.
                case SPFieldType.Attachments:
                case SPFieldType.Guid:
                case SPFieldType.Invalid:
                case SPFieldType.ModStat:
                case SPFieldType.User:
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
            // The result is false unless the source is calculated and the target type is one
            // accepted below.
            var result = false;

            // Can copy from Calculated Field
            if (sourceField.Type == SPFieldType.Calculated)
            {
                switch (targetField.Type)
                {
                    // Integer, DateTime and Counter targets are refused even though Copy has a
                    // branch for date targets.
                    case SPFieldType.Integer:
                    case SPFieldType.DateTime:
                    case SPFieldType.Counter:
                        break;

                    case SPFieldType.Choice:
                        // Choice targets are accepted only when they allow fill-in values, which
                        // matches the FillInChoice check in Copy.
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                        // Text, multi-line and file targets are always accepted for a calculated
                        // source.
                        result = true;
                        break;

                    case SPFieldType.Invalid:
                        // An Invalid target is accepted only when its type name is the discussion
                        // column's.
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
