// Stand-in for Microsoft.SharePoint.SPFieldDateTime, which no registry serves: a date (and time) column; values are
// stored in UTC as ISO 8601 and read back in local time.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldDateTime : SPField
    {
        public SPFieldDateTime(SPFieldCollection fields, string fieldName) : base(fields, "DateTime", fieldName) { }

        public SPFieldDateTime(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldDateTime(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override Type FieldValueType { get { return typeof(DateTime); } }

        public SPDateTimeFieldFormatType DisplayFormat
        {
            get { return SPXml.Get(Xml, "Format") == "DateOnly" ? SPDateTimeFieldFormatType.DateOnly : SPDateTimeFieldFormatType.DateTime; }
            set { Xml.SetAttributeValue("Format", value.ToString()); }
        }

        public SPCalendarType CalendarType
        {
            get { return (SPCalendarType)SPXml.GetInt(Xml, "CalType", (int)SPCalendarType.Gregorian); }
            set { Xml.SetAttributeValue("CalType", (int)value); }
        }

        /// <summary>
        /// Text here follows the process's current culture, and ParseStored converts to the
        /// machine's local time zone; SharePoint uses the site's regional settings for both the
        /// locale and the time zone.
        /// </summary>
        internal override object ParseStored(string stored)
        {
            return ParseStored(stored, true);
        }

        internal static DateTime? ParseDate(string stored)
        {
            return ParseStored(stored, true) as DateTime?;
        }

        private static object ParseStored(string stored, bool local)
        {
            DateTime value;
            if (string.IsNullOrEmpty(stored)
                || !DateTime.TryParse(stored, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value))
                return null;
            return local ? value.ToLocalTime() : value;
        }

        internal static string FormatStored(DateTime value)
        {
            DateTime utc = value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
            return utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        internal override string ToStored(object value)
        {
            if (value == null || value as string == string.Empty)
                return null;
            if (value is DateTime)
                return FormatStored((DateTime)value);
            DateTime parsed;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out parsed)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out parsed))
                return FormatStored(parsed);
            throw new ArgumentException("Invalid date/time value: " + text);
        }

        public override string GetFieldValueAsText(object value)
        {
            DateTime? date = value is DateTime ? (DateTime)value : ParseDate(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (date == null)
                return string.Empty;
            return DisplayFormat == SPDateTimeFieldFormatType.DateOnly
                ? date.Value.ToString("d", CultureInfo.CurrentCulture)
                : date.Value.ToString("g", CultureInfo.CurrentCulture);
        }
    }
}
