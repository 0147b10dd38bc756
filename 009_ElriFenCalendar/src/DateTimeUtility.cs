/*
 * Converts DateTime values between UTC, a SharePoint web's time zone and a user's time zone, and
 * formats dates with the calendar system chosen in regional settings. Conversions between two
 * local zones pass through UTC, using LocalTimeToUTC of the source zone and UTCToLocalTime of the
 * target. User time zones fall back to the web's, and the web's falls back to the current
 * SPContext. For that reason several members need SPContext.Current when they get no web or user
 * settings. Formatting reads the calendar type from the current context and maps it to a culture
 * through GetCultureInfo.
 */
using Microsoft.SharePoint;
using System;
using System.Globalization;

namespace ElriFen.Calendar
{
    public class DateTimeUtility
    {
        /// <summary>
        /// get current time in web's time zone
        /// </summary>
        public static DateTime WebNow
        {
            get
            {
                // Outside a SharePoint request there is no web, so the server's local clock is
                // returned unconverted.
                if (SPContext.Current != null)
                    return ConvertUTCToWebTime(SPContext.Current.Web, DateTime.UtcNow);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// get current time in user's time zone
        /// </summary>
        public static DateTime CurrentUserNow
        {
            get
            {
                if (SPContext.Current != null)
                {
                    SPWeb web = SPContext.Current.Web;
                    // Without a CurrentUser the web's current time is used instead.
                    if (web.CurrentUser != null)
                        return ConvertUTCToUserTime(DateTime.UtcNow, web.CurrentUser, web);
                    return DateTimeUtility.WebNow;
                }
                return DateTime.Now;
            }
        }

        /// <summary>
        /// A new, writable CultureInfo is built on each call, and the calendar type picks both the
        /// culture and the calendar its DateTimeFormat uses. Several Gregorian variants differ only
        /// in culture. Any unlisted type, including plain Gregorian, gets en-US with the Gregorian
        /// calendar.
        /// </summary>
        public static CultureInfo GetCultureInfo(SPCalendarType calendarType)
        {
            CultureInfo cultureInfo = null;
            switch (calendarType)
            {
                case SPCalendarType.Japan:
                    cultureInfo = new CultureInfo("ja-JP");
                    cultureInfo.DateTimeFormat.Calendar = new JapaneseCalendar();
                    break;
                case SPCalendarType.Korea:
                    cultureInfo = new CultureInfo("ko-KR");
                    cultureInfo.DateTimeFormat.Calendar = new KoreanCalendar();
                    break;
                case SPCalendarType.Hijri:
                    cultureInfo = new CultureInfo("ar-SA");
                    cultureInfo.DateTimeFormat.Calendar = new HijriCalendar();
                    break;
                case SPCalendarType.Thai:
                    cultureInfo = new CultureInfo("th-TH");
                    cultureInfo.DateTimeFormat.Calendar = new ThaiBuddhistCalendar();
                    break;
                case SPCalendarType.Hebrew:
                    cultureInfo = new CultureInfo("he-IL");
                    cultureInfo.DateTimeFormat.Calendar = new HebrewCalendar();
                    break;
                case SPCalendarType.GregorianMEFrench:
                    cultureInfo = new CultureInfo("fr-FR");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
                case SPCalendarType.GregorianArabic:
                    cultureInfo = new CultureInfo("ar-SA");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
                case SPCalendarType.GregorianXLITEnglish:
                    cultureInfo = new CultureInfo("en-GB");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
                case SPCalendarType.GregorianXLITFrench:
                    cultureInfo = new CultureInfo("fr-FR");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
                case SPCalendarType.SakaEra:
                    cultureInfo = new CultureInfo("hi-IN");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    // With TwoDigitYearMax 1960 a two-digit year is read as a year from 1861 to
                    // 1960, so "61" becomes 1861.
                    cultureInfo.DateTimeFormat.Calendar.TwoDigitYearMax = 1960;
                    break;
                case SPCalendarType.ChineseLunar:
                    cultureInfo = new CultureInfo("zh-CN");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
                case SPCalendarType.Taiwan:
                    cultureInfo = new CultureInfo("zh-TW");
                    cultureInfo.DateTimeFormat.Calendar = new TaiwanCalendar();
                    break;
                default:
                    cultureInfo = new CultureInfo("en-US");
                    cultureInfo.DateTimeFormat.Calendar = new GregorianCalendar();
                    break;
            }

            return cultureInfo;
        }

        /// <summary>
        /// Treats the incoming value as UTC. It is turned into text, re-parsed with
        /// Convert.ToDateTime under the current culture, shifted to the user's time zone (or the
        /// web's when the user has none), then formatted with the current calendar. Null gives an
        /// empty string.
        /// </summary>
        public static string ChangeTimeZoneAndFormatDate(object dateObj, SPWeb web)
        {
            if (dateObj == null)
                return string.Empty;

            string dateText = dateObj.ToString();
            DateTime convertUTCTime = ConvertUTCToUserTime(Convert.ToDateTime(dateText), web.CurrentUser, web);
            return FormateDateCalendarPrivate(convertUTCTime);
        }

        /// <summary>
        /// Formats without any time zone shift; accepts a DateTime or anything Convert.ToDateTime
        /// can read, and returns an empty string for null.
        /// </summary>
        public static string FormatDateCalendar(object dateStr)
        {
            if (dateStr == null)
                return string.Empty;

            DateTime date = Convert.ToDateTime(dateStr);
            return FormateDateCalendarPrivate(date);
        }

        /// <summary>
        /// Convert the web / server time to user time
        /// </summary>
        /// <param name="time"></param>
        /// <param name="user"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        public static DateTime ConvertWebTimeToUserTime(string time, SPUser user, SPWeb web)
        {
            // Parses with the current thread culture before converting.
            return ConvertWebTimeToUserTime(Convert.ToDateTime(time), user, web);
        }

        /// <summary>
        /// Convert the web / server time to user time
        /// </summary>
        /// <param name="time"></param>
        /// <param name="user"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        public static DateTime ConvertWebTimeToUserTime(DateTime time, SPUser user, SPWeb web)
        {
            // Without a user or either set of regional settings, the time is returned unchanged.
            // Example, ignoring daylight saving: with the web at UTC+1 and the user at UTC+9,
            // 10:00 web time becomes 09:00 UTC and then 18:00 user time.
            if (user != null && user.RegionalSettings != null && web.RegionalSettings != null)
            {
                SPTimeZone userTimeZone = user.RegionalSettings.TimeZone;
                SPTimeZone webTimeZone = web.RegionalSettings.TimeZone;
                time = webTimeZone.LocalTimeToUTC(time);
                time = userTimeZone.UTCToLocalTime(time);
            }
            return time;
        }

        public static DateTime ConvertUserTimeToUTCTime(DateTime time, SPUser user, SPWeb web)
        {
            SPTimeZone userTimeZone = GetUserTimeZone(user, web);
            return userTimeZone.LocalTimeToUTC(time);
        }

        public static DateTime ConvertUTCToUserTime(DateTime time, SPUser user, SPWeb web)
        {
            SPTimeZone userTimeZone = GetUserTimeZone(user, web);
            return userTimeZone.UTCToLocalTime(time);

        }

        public static DateTime ConvertUTCToWebTime(SPWeb web, DateTime utcDate)
        {
            SPTimeZone webTimeZone = GetWebTimeZone(web);
            return webTimeZone.UTCToLocalTime(utcDate);
        }

        public static DateTime ConvertWebTimeToUTC(SPWeb web, DateTime serverDate)
        {
            SPTimeZone webTimeZone = GetWebTimeZone(web);
            return webTimeZone.LocalTimeToUTC(serverDate);
        }

        /// <summary>
        /// Convert the user time to web /server time
        /// </summary>
        /// <param name="time"></param>
        /// <param name="user"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        public static DateTime ConvertUserTimeToWebTime(DateTime time, SPUser user, SPWeb web)
        {
            // Unlike ConvertWebTimeToUserTime, user is dereferenced without a null check, so
            // callers must pass a user; when either side has no regional settings the time is
            // returned as given.
            if (user.RegionalSettings != null && web.RegionalSettings != null)
            {
                SPTimeZone userTimeZone = GetUserTimeZone(user, web);
                SPTimeZone webTimeZone = GetWebTimeZone(web);
                time = userTimeZone.LocalTimeToUTC(time);
                time = webTimeZone.UTCToLocalTime(time);
            }
            return time;
        }
        /// <summary>
        /// Check if the left date is before to the right date
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool BeforeDate(DateTime left, DateTime right)
        {
            // Compares calendar dates only, counting the same day as before. Within one month only
            // the day numbers count, so 5 March 23:00 is before 5 March 08:00. Across months the
            // full comparison gives the same order as the dates alone.
            if (left.Year == right.Year && left.Month == right.Month)
                return left.Day <= right.Day;
            else
                return left <= right;
        }
        /// <summary>
        /// Check if the left date is after to the right date
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool AfterDate(DateTime left, DateTime right)
        {
            // Mirror of BeforeDate: the same day counts as after, regardless of the time of day.
            if (left.Year == right.Year && left.Month == right.Month)
                return left.Day >= right.Day;
            else
                return left >= right;
        }

        /// <summary>
        /// User settings win when present; otherwise the web's time zone is used, even for a
        /// non-null user without regional settings.
        /// </summary>
        private static SPTimeZone GetUserTimeZone(SPUser user, SPWeb web)
        {
            if (user != null && user.RegionalSettings != null)
                return user.RegionalSettings.TimeZone;
            return GetWebTimeZone(web);
        }

        private static SPTimeZone GetWebTimeZone(SPWeb web)
        {
            // With a null web this reads the current SPContext, which must exist.
            if (web != null)
                return web.RegionalSettings.TimeZone;
            return SPContext.Current.RegionalSettings.TimeZone;
        }

        private static string FormateDateCalendarPrivate(DateTime date)
        {
            // Needs SPContext.Current, so formatting only works inside a SharePoint request.
            SPCalendarType calendarType = DateTimeUtility.GetCurrentCalendarType();
            CultureInfo cultureInfo = GetCultureInfo(calendarType);
            return date.ToString(cultureInfo);
        }

        private static SPCalendarType GetCurrentCalendarType()
        {
            // Precedence is the current user's settings, then the web's, then the context's, and
            // Gregorian stays when none has regional settings. The stored calendar type reaches
            // the enum through its string form, which Enum.Parse accepts whether it is a number or
            // a member name.
            SPCalendarType type = SPCalendarType.Gregorian;
            if (SPContext.Current.Web.CurrentUser != null && SPContext.Current.Web.CurrentUser.RegionalSettings != null)
            {
                type = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), SPContext.Current.Web.CurrentUser.RegionalSettings.CalendarType.ToString());
            }
            else if (SPContext.Current.Web.RegionalSettings != null)
            {
                type = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), SPContext.Current.Web.RegionalSettings.CalendarType.ToString());
            }
            else if (SPContext.Current.RegionalSettings != null)
            {
                type = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), SPContext.Current.RegionalSettings.CalendarType.ToString());
            }
            return type;
        }
    }
}
