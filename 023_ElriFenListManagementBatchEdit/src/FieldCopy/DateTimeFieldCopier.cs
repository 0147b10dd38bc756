/*
 * Copies a date and time column's value into a target column of date and time, text, note, fill-in
 * choice, fill-in multi-choice or discussion column type. Copy chooses its path from the target's
 * type. A date and time target gets the DateTime value itself. Text-like targets get a string that
 * CopyDateTimeValue formats with the web's regional date settings. CanCopy accepts exactly the
 * target types that Copy writes to, so a mapping can be checked before Copy runs.
 */
using System;
using Microsoft.SharePoint;
using System.Globalization;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Handles copy date and time related fields
    /// </summary>
    public class DateTimeFieldCopier : FieldCopier
    {
        public DateTimeFieldCopier()
            :base()
        {

        }

        public DateTimeFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        { }

        public DateTimeFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        public override void Copy()
        {
            SPFieldDateTime fieldDateTimeSource = SourceField as SPFieldDateTime;
            // The raw stored value is null or DBNull when the source column is empty, so both
            // cases are checked before it is unboxed.
            object sourceValue = SourceListItem[SourceField.InternalName];
            switch (TargetField.Type)
            {
                case SPFieldType.DateTime:
                    // A Modified source is never copied. The current UTC time is converted into
                    // the RegionalSettings time zone instead, which is the user's zone when the
                    // user has one and the web's zone otherwise.
                    if (fieldDateTimeSource.InternalName == ModifiedColumnName)
                    {
                        TargetListItem[TargetField.InternalName] = RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                    }
                    else if (sourceValue != null && !(sourceValue is DBNull))
                    {
                        DateTime newDateTimeValue = (DateTime)sourceValue;
                        TargetListItem[TargetField.InternalName] = newDateTimeValue;
                    }
                    else
                    {
                        // Null or DBNull is written through unchanged, so an empty source clears
                        // the target.
                        TargetListItem[TargetField.InternalName] = sourceValue;
                    }
                    break;
                case SPFieldType.Text:
                case SPFieldType.Note :
                    CopyDateTimeValue(fieldDateTimeSource, sourceValue);
                    break;
                case SPFieldType.Choice:
                    // Choice and multi-choice targets are written only when fill-in values are
                    // allowed. Otherwise nothing is written, and the target keeps its old value.
                    if (((SPFieldChoice)TargetField).FillInChoice)
                    {
                        CopyDateTimeValue(fieldDateTimeSource, sourceValue);
                    }
                    break;
                case SPFieldType.MultiChoice:
                    if ((TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        CopyDateTimeValue(fieldDateTimeSource, sourceValue);
                    }
                    break;
                case SPFieldType.Invalid:
                    // Custom field types report Invalid as their type, so the discussion column is
                    // recognised by its full type name.
                    if (TargetField.TypeAsString == FieldCopier.DiscussionColumnFullName)
                    {
                        CopyDateTimeValue(fieldDateTimeSource, sourceValue);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the date as a string for text-like targets. Unlike the date and time branch of
        /// Copy, this method always uses the web's regional settings and never the user's. An empty
        /// format string selects the general "G" pattern of the web's format info, which is short
        /// date plus long time.
        /// </summary>
        private void CopyDateTimeValue(SPFieldDateTime sourceDateTimeField, object value)
        {
            if (sourceDateTimeField.InternalName == ModifiedColumnName)
            {
                DateTimeFormatInfo webDateTimeFormat = GetDateTimeFormatInfo(WebRegionalSettings);
                TargetListItem[TargetField.InternalName] = Convert.ToDateTime(WebRegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow), webDateTimeFormat).ToString(string.Empty, webDateTimeFormat);
            }
            else
            {
                // An empty source writes an empty string rather than null.
                string strDateTime = string.Empty;
                if (value != null && !(value is DBNull))
                {
                    DateTimeFormatInfo webDateTimeFormat = GetDateTimeFormatInfo(WebRegionalSettings);
                    // The stored value is already local time in the site's zone, so it is used
                    // as it is.
                    DateTime webDateTime = Convert.ToDateTime((DateTime)value, webDateTimeFormat);
                    strDateTime = webDateTime.ToString(string.Empty, webDateTimeFormat);
                }
                TargetListItem[TargetField.InternalName] = strDateTime;
            }
        }

        /// <summary>
        /// Returns false for any source column that is not a date and time column. For a date and
        /// time source, it accepts the same target types and conditions that Copy handles.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;
            if (sourceField.Type == SPFieldType.DateTime)
            {
                switch (targetField.Type)
                {
                    case SPFieldType.DateTime:
                    case SPFieldType.Note:
                    case SPFieldType.Text:
                        canCopy = true;
                        break;
                    case SPFieldType.Choice:
                        // A choice target qualifies only when it allows fill-in values, since a
                        // formatted date is rarely one of its fixed choices.
                        canCopy = ((SPFieldChoice)targetField).FillInChoice;
                        break;
                    case SPFieldType.MultiChoice:
                        canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;
                    case SPFieldType.Invalid:
                        canCopy = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                    default:
                        break;
                }
            }
            return canCopy;
        }
    }
}
