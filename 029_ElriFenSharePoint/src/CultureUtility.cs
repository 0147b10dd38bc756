/*
 * Parses date strings under a chosen culture and calendar. The constructor taking a SharePoint
 * calendar type uses Initialize to pick a culture and a calendar, then attaches that calendar to
 * the culture. The constructors taking a culture name or number keep the culture's own default
 * calendar. The three parse methods widen step by step: first the held culture's general parsing,
 * then every optional calendar of that culture with all its patterns, then every calendar from
 * GetAllCalendar across every specific culture. All three report failure by returning
 * DateTime.MaxValue instead of throwing, so callers compare against that value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint
{
    public class CultureUtility
    {
        /// <summary>
        /// Set from the constructor argument, or to Gregorian by the culture-based constructors
        /// whatever calendar the culture uses.
        /// </summary>
        private SPCalendarType calendarType;

        /// <summary>
        /// Calendar picked by Initialize, or the culture's default one; exposed through Calendar.
        /// </summary>
        private System.Globalization.Calendar calendar;
        /// <summary>
        /// Culture shared by all parse methods; its DateTimeFormat.Calendar is set by the
        /// calendar-type constructor and overwritten by ParseDateTimeCultureFirst.
        /// </summary>
        private CultureInfo currentCulture;

        /// <summary>
        /// The culture number is used only for the Gregorian and SakaEra types; every other type
        /// takes a fixed culture name in Initialize.
        /// </summary>
        public CultureUtility(SPCalendarType calendarType, int culture)
        {
            this.calendarType = calendarType;
            this.Initialize(this.calendarType, culture);
            // Must follow Initialize, which creates the culture; attaching the calendar makes
            // ParseExactDateTime and formatting with CurrentCulture read years in that calendar.
            this.currentCulture.DateTimeFormat.Calendar = calendar;
        }

        public CultureUtility(string name) : this(new CultureInfo(name))
        {}

        public CultureUtility(int culture) : this(new CultureInfo(culture))
        {}

        /// <summary>
        /// Keeps whatever calendar the culture already uses, yet records the type as Gregorian.
        /// </summary>
        private CultureUtility(CultureInfo cultureInfo)
        {
            this.currentCulture = cultureInfo;
            this.calendar = this.currentCulture.DateTimeFormat.Calendar;
            this.calendarType = SPCalendarType.Gregorian;
        }

        public System.Globalization.Calendar Calendar
        {
            get { return calendar; }
        }

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
        }

        /// <summary>
        /// Parse date time by the calendar specified, if failed return DateTime.MaxValue
        /// </summary>
        /// <param name="cultureDateTime"></param>
        /// <returns></returns>
        public DateTime ParseExactDateTime(string cultureDateTime)
        {
            // MaxValue is the failure marker and stays if the conversion throws.
            DateTime dateTime = DateTime.MaxValue;
            try
            {
                // Convert.ToDateTime applies the culture's general parsing rules with its current
                // calendar, not a fixed pattern list; a null string gives DateTime.MinValue, not
                // MaxValue.
                dateTime = Convert.ToDateTime(cultureDateTime, this.CurrentCulture);
            }
            catch
            {

            }
            return dateTime;
        }

        /// <summary>
        /// Parse by specified culture first, then enumerate all optional calendar
        /// </summary>
        /// <param name="cultureDateTime">Datetime to parse</param>
        /// <returns></returns>
        public DateTime ParseDateTimeCultureFirst(string cultureDateTime)
        {
            // Stays MaxValue unless some calendar parses; a parse that yields MaxValue itself
            // counts as a miss.
            DateTime dt = DateTime.MaxValue;
            foreach (System.Globalization.Calendar optional in this.CurrentCulture.OptionalCalendars)
            {
                try
                {
                    // Setting the calendar changes what GetAllDateTimePatterns returns on the next
                    // line, so each calendar is tried with its own patterns. The culture keeps the
                    // calendar of the successful try, or the last one tried when all fail, and
                    // later ParseExactDateTime calls use it.
                    this.CurrentCulture.DateTimeFormat.Calendar = optional;
                    // Succeeds when any pattern matches the whole string, with white space
                    // allowed; a mismatch throws and the empty catch moves on to the next
                    // calendar.
                    dt = DateTime.ParseExact(cultureDateTime, this.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(), this.CurrentCulture, DateTimeStyles.AllowWhiteSpaces);
                    if (dt != DateTime.MaxValue)
                    {
                        break;
                    }
                }
                catch
                {

                }
            }
            return dt;
        }

        /// <summary>
        /// Get all calendar we know and enumrate them
        /// </summary>
        /// <param name="cultureDateTime">Datetime to parse</param>
        /// <returns></returns>
        public DateTime TryParseDateTime(string cultureDateTime)
        {
            DateTime dt = DateTime.MaxValue;
            IList<System.Globalization.Calendar> calendars = GetAllCalendar();
            // The search runs up to 14 calendars times this many cultures. Because the first
            // success returns, the order in GetAllCalendar decides which reading wins.
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (System.Globalization.Calendar calendar in calendars)
            {
                foreach (CultureInfo culture in cultures)
                {
                    try
                    {
                        // A calendar that the culture does not offer among its optional calendars
                        // makes this setter throw, and the catch skips that pair.
                        culture.DateTimeFormat.Calendar = calendar;
                        dt = DateTime.ParseExact(cultureDateTime, culture.DateTimeFormat.GetAllDateTimePatterns(), culture, DateTimeStyles.AllowWhiteSpaces);
                        if (dt != DateTime.MaxValue)
                        {
                            return dt;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Maps a SharePoint calendar type to a culture and a calendar. The Arabic, French and
        /// English Gregorian variants pick a culture of that language with the Gregorian calendar.
        /// SakaEra keeps the given culture with Gregorian. Types with no case fall back to en-US
        /// and Gregorian.
        /// </summary>
        private void Initialize(SPCalendarType calendarType, int culture)
        {
            switch (calendarType)
            {

                case SPCalendarType.Gregorian:
                    this.currentCulture = new CultureInfo(culture);
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.Japan:
                    this.currentCulture = new CultureInfo("ja-JP");
                    this.calendar = new JapaneseCalendar();
                    break;

                case SPCalendarType.Korea:
                    this.currentCulture = new CultureInfo("ko-KR");
                    this.calendar = new KoreanCalendar();
                    break;

                case SPCalendarType.Hijri:
                    this.currentCulture = new CultureInfo("ar-SA");
                    this.calendar = new HijriCalendar();
                    break;

                case SPCalendarType.Thai:
                    this.currentCulture = new CultureInfo("th-TH");
                    this.calendar = new ThaiBuddhistCalendar();
                    break;

                case SPCalendarType.Hebrew:
                    this.currentCulture = new CultureInfo("he-IL");
                    this.calendar = new HebrewCalendar();
                    break;

                case SPCalendarType.GregorianMEFrench:
                    this.currentCulture = new CultureInfo("fr-FR");
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.GregorianArabic:
                    this.currentCulture = new CultureInfo("ar-SA");
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.GregorianXLITEnglish:
                    this.currentCulture = new CultureInfo("en-GB");
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.GregorianXLITFrench:
                    this.currentCulture = new CultureInfo("fr-FR");
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.SakaEra:
                    this.currentCulture = new CultureInfo(culture);
                    this.calendar = new GregorianCalendar();
                    break;

                // ChineseLunar cannot be used to format dates, so it is handled with the Gregorian calendar.
                case SPCalendarType.ChineseLunar:
                    this.currentCulture = new CultureInfo("zh-CN");
                    this.calendar = new GregorianCalendar();
                    break;

                case SPCalendarType.Taiwan:
                    this.currentCulture = new CultureInfo("zh-TW");
                    this.calendar = new TaiwanCalendar();
                    break;

                default:
                    this.currentCulture = new CultureInfo("en-US");
                    this.calendar = new GregorianCalendar();
                    break;
            }
        }

        /// <summary>
        /// Builds fresh calendar instances on each call, in a fixed order that starts with
        /// Gregorian.
        /// </summary>
        private IList<System.Globalization.Calendar> GetAllCalendar()
        {
            IList<System.Globalization.Calendar> calendars = new List<System.Globalization.Calendar>();
            calendars.Add(new GregorianCalendar());
            calendars.Add(new JapaneseCalendar());
            calendars.Add(new HijriCalendar());
            calendars.Add(new KoreanCalendar());
            calendars.Add(new PersianCalendar());
            calendars.Add(new TaiwanCalendar());
            calendars.Add(new JulianCalendar());
            calendars.Add(new ThaiBuddhistCalendar());
            calendars.Add(new UmAlQuraCalendar());
            calendars.Add(new JapaneseLunisolarCalendar());
            calendars.Add(new KoreanLunisolarCalendar());
            calendars.Add(new ChineseLunisolarCalendar());
            calendars.Add(new TaiwanLunisolarCalendar());
            calendars.Add(new HebrewCalendar());
            return calendars;
        }

    }
}
