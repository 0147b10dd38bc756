/*
 * Copies one calculated column's value from a source list item into a field of a target item,
 * choosing the conversion from the calculated field's output type and the target field's type.
 * Text, number and currency results are written as the edit-form display string. Date/time and
 * yes/no results are parsed from the raw stored value, which has the form type;#value. Any pairing
 * of output type and target type not handled in the switches leaves the target item untouched, and
 * nothing here saves the target item, so the caller must update it.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class CalculatedFieldSyncer:FieldSyncer
    {
        public CalculatedFieldSyncer()
        {}

        public CalculatedFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
            
        }

        public override void Sync()
        {
            // SourceField must be an SPFieldCalculated; for any other field the cast yields null
            // and the next line throws.
            SPFieldCalculated calculatedField = SourceField as SPFieldCalculated;
            // This edit-form string serves the text, number and currency cases and the
            // yes/no-to-text case; the date/time case replaces it.
            string displayValue = calculatedField.GetFieldValueForEdit(this.SourceItem[calculatedField.Id]);
            switch (calculatedField.OutputType)
            { 
                case SPFieldType.Text:
                    
                    // A text result is written only into single- or multi-line text targets.
                    if (this.TargetField.Type == SPFieldType.Text || this.TargetField.Type == SPFieldType.Note)
                    {
                        this.TargetItem[this.TargetField.InternalName] = displayValue;
                    }
                    break;
                case SPFieldType.Number:
                        switch (this.TargetField.Type)
                        {
                            case SPFieldType.Text:
                            case SPFieldType.Note:
                            case SPFieldType.Number:
                                this.TargetItem[this.TargetField.InternalName] = displayValue;
                                break;
                        }
                        
                    break;
                case SPFieldType.Currency:
                    switch (this.TargetField.Type)
                    {
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                        case SPFieldType.Currency:
                            this.TargetItem[this.TargetField.InternalName] = displayValue;
                            break;
                    }
                    break;
                case SPFieldType.DateTime:
                    // The raw stored value is read again because the date is parsed from its XML
                    // date part, not from the culture-formatted display string.
                    displayValue = this.SourceItem[calculatedField.Id] as string;

                    if (displayValue != null)
                    {
                        // Taking index 1 of the split assumes the raw value has the form
                        // type;#value; a value with no ;# separator throws here.
                        displayValue = displayValue.Split(new string[] { ";#" }, StringSplitOptions.RemoveEmptyEntries)[1];
                        DateTime dateValue = SPUtility.CreateSystemDateTimeFromXmlDataDateTimeFormat(displayValue);
                        // Years are checked against the range supported by the target web's
                        // regional calendar.
                        SPCalendarType calenderType = (SPCalendarType)this.TargetItem.Web.RegionalSettings.CalendarType;
                        int minYear = SPUtility.GetCalendarYearMin((int)calenderType);
                        int maxYear = SPUtility.GetCalendarYearMax((int)calenderType);
                        int year = dateValue.Year;
                        
                        // In range, the text form follows the calculated field's date format: full
                        // date and time, or short date only. Out of range, the text becomes empty.
                        if (year >= minYear && year <= maxYear)
                        {
                            if (calculatedField.DateFormat == SPDateTimeFieldFormatType.DateTime)
                            {
                                displayValue = dateValue.ToString();
                            }
                            else
                            {
                                displayValue = dateValue.ToShortDateString();
                            }
                        }
                        else
                        {
                            displayValue = String.Empty;
                        }
                        switch (this.TargetField.Type)
                        {
                            case SPFieldType.DateTime:
                                // An out-of-range date leaves a date/time target unchanged rather
                                // than cleared.
                                if (year >= minYear && year <= maxYear)
                                {
                                    this.TargetItem[this.TargetField.InternalName] = dateValue;
                                }
                                break;
                            case SPFieldType.Text:
                            case SPFieldType.Note:
                                // Text targets are assigned only when the new string differs, so
                                // an out-of-range date does clear an existing text value.
                                if (displayValue != Convert.ToString(this.TargetItem[this.TargetField.InternalName]))
                                {
                                    this.TargetItem[this.TargetField.InternalName] = displayValue;
                                }
                                break;
                        }
                    }
                    break;
                case SPFieldType.Boolean:
                    switch (this.TargetField.Type)
                    {
                        case SPFieldType.Boolean:
                            // A yes/no target takes the second part of the raw value: 1 gives true
                            // and anything else gives false, so x;#0 yields false.
                            displayValue = this.SourceItem[calculatedField.Id] as string;
                            if (displayValue != null)
                            {
                                displayValue = displayValue.Split(new string[] { ";#" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                this.TargetItem[this.TargetField.InternalName] = displayValue == "1" ? true : false;
                            }
                            break;
                        case SPFieldType.Text:
                        case SPFieldType.Note:
                            if (displayValue != Convert.ToString(this.TargetItem[this.TargetField.InternalName]))
                            {
                                this.TargetItem[this.TargetField.InternalName] = displayValue;
                            }
                            break;
                    }
                    break;
            }   
            
        }
    }
}
