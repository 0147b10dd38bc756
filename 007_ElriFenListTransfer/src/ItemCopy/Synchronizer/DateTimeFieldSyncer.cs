/*
 * Copies a date/time field value into a target that is a DateTime, Text or Note field. Any other
 * target type falls through the switch, and nothing is written. GetTargetDateTime from the base
 * class converts the source value before it is stored in either form.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Common;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class DateTimeFieldSyncer : FieldSyncer
    {
        public DateTimeFieldSyncer()
        { }

        public DateTimeFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        { }

        public override void Sync()
        {
            // Only the text branch reads this cast result, using its DisplayFormat to choose
            // between full and short text.
            SPFieldDateTime sourceDateField = SourceField as SPFieldDateTime;
            object date = SourceItem[SourceField.InternalName];
            DateTime dateTime, targetDateTime;
            switch (TargetField.Type)
            {
                case SPFieldType.DateTime:
                    // Null and DBNull both mean no value. In that case the raw value is copied
                    // through, which clears the DateTime target.
                    if (date != null && !(date is DBNull))
                    {
                        dateTime = (DateTime)date;
                        targetDateTime = GetTargetDateTime(dateTime);
                        TargetItem[TargetField.InternalName] = targetDateTime;
                    }
                    else
                    {
                        TargetItem[TargetField.InternalName] = date;
                    }
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note:
                    // A missing source date writes an empty string, so a text target is cleared
                    // rather than kept.
                    string text = string.Empty;
                    if (date != null && !(date is DBNull))
                    {
                        dateTime = (DateTime)date;
                        targetDateTime = GetTargetDateTime(dateTime);
                        // A DateTime display format keeps the time through ToString in the current
                        // culture. A date-only format writes just ToShortDateString.
                        if (sourceDateField.DisplayFormat == SPDateTimeFieldFormatType.DateTime)
                        {
                            text = targetDateTime.ToString();
                        }
                        else
                        {
                            text = targetDateTime.ToShortDateString();
                        }
                    }
                    TargetItem[TargetField.InternalName] = text;
                    break;
            }
        }
    }
}
