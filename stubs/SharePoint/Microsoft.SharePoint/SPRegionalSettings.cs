// Stand-in for Microsoft.SharePoint.SPRegionalSettings, which no registry serves: a web's regional settings
// (attributes Locale, TimeZone, CalendarType, Time24, FirstDayOfWeek, WorkDays ... of its Web element).
using System.Globalization;

namespace Microsoft.SharePoint
{
    public partial class SPRegionalSettings
    {
        private readonly SPWeb web;

        internal SPRegionalSettings(SPWeb web)
        {
            this.web = web;
        }

        public uint LocaleId
        {
            get { return (uint)web.Locale.LCID; }
            set { web.Xml.SetAttributeValue("Locale", value); }
        }

        /// <summary>The web's time zone (attributes TimeZone: SharePoint's zone number, TimeZoneId: a .NET zone id).</summary>
        public SPTimeZone TimeZone
        {
            get { return new SPTimeZone((ushort)SPXml.GetInt(web.Xml, "TimeZone"), SPXml.Get(web.Xml, "TimeZoneId")); }
        }

        public short CalendarType
        {
            get { return (short)SPXml.GetInt(web.Xml, "CalendarType", (int)SPCalendarType.Gregorian); }
            set { web.Xml.SetAttributeValue("CalendarType", value); }
        }

        public short AlternateCalendarType
        {
            get { return (short)SPXml.GetInt(web.Xml, "AlternateCalendarType", (int)SPCalendarType.None); }
            set { web.Xml.SetAttributeValue("AlternateCalendarType", value); }
        }

        public bool Time24
        {
            get { return SPXml.GetBool(web.Xml, "Time24", web.Locale.DateTimeFormat.ShortTimePattern.Contains("H")); }
            set { SPXml.SetBool(web.Xml, "Time24", value); }
        }

        public uint FirstDayOfWeek
        {
            get { return (uint)SPXml.GetInt(web.Xml, "FirstDayOfWeek", (int)web.Locale.DateTimeFormat.FirstDayOfWeek); }
            set { web.Xml.SetAttributeValue("FirstDayOfWeek", value); }
        }

        /// <summary>The work days as bits, Sunday first (62: Monday to Friday).</summary>
        public short WorkDays
        {
            get { return (short)SPXml.GetInt(web.Xml, "WorkDays", 62); }
            set { web.Xml.SetAttributeValue("WorkDays", value); }
        }

        /// <summary>Minutes after midnight.</summary>
        public short WorkDayStartHour
        {
            get { return (short)SPXml.GetInt(web.Xml, "WorkDayStartHour", 480); }
            set { web.Xml.SetAttributeValue("WorkDayStartHour", value); }
        }

        public short WorkDayEndHour
        {
            get { return (short)SPXml.GetInt(web.Xml, "WorkDayEndHour", 1020); }
            set { web.Xml.SetAttributeValue("WorkDayEndHour", value); }
        }

        public bool ShowWeeks
        {
            get { return SPXml.GetBool(web.Xml, "ShowWeeks"); }
            set { SPXml.SetBool(web.Xml, "ShowWeeks", value); }
        }

        /// <summary>0: the week of January 1st, 1: the first full week, 2: the first week with four days.</summary>
        public short FirstWeekOfYear
        {
            get { return (short)SPXml.GetInt(web.Xml, "FirstWeekOfYear"); }
            set { web.Xml.SetAttributeValue("FirstWeekOfYear", value); }
        }

        public short AdjustHijriDays
        {
            get { return (short)SPXml.GetInt(web.Xml, "AdjustHijriDays"); }
        }

        public string AM { get { return web.Locale.DateTimeFormat.AMDesignator; } }

        public string PM { get { return web.Locale.DateTimeFormat.PMDesignator; } }

        public void Update()
        {
            web.Update();
        }
    }
}
