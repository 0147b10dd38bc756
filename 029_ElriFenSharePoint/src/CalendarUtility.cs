/*
 * Week and month arithmetic for calendar views. The static checks compare a DayOfWeek with the
 * first day of the week from SharePoint regional settings, taken from the current user, else the
 * current web, else the context. The instance methods use the first day and calendar held in the
 * DateOptions passed to the constructor.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.SharePoint
{
    public class CalendarUtility
    {
        private DateOptions dateOptions;

        public CalendarUtility(DateOptions dateOptions)
        {
            this.dateOptions = dateOptions;
        }

        /// <summary>
        /// 是不是该周的最后一天
        /// </summary>
        public static bool IsLastDayOfWeek(DayOfWeek day)
        {
            SPRegionalSettings settings = GetCurrentReginalSettings();
            return IsLastDayOfWeek(day, settings);
        }

        /// <summary>
        /// 是不是该周的最后一天
        /// </summary>
        public static bool IsLastDayOfWeek(DayOfWeek day, SPRegionalSettings settings)
        {
            int firstDay = (int)settings.FirstDayOfWeek;
            // The last day is the one before the first, wrapping past Sunday: first day 0 (Sunday)
            // gives 6 (Saturday), and first day 1 (Monday) gives 0 (Sunday).
            int lastDay = (firstDay == 0) ? 6 : firstDay - 1;
            int currentDay = (int)day;
            return currentDay == lastDay;
        }

        /// <summary>
        /// 是不是该周的第一天
        /// </summary>
        public static bool IsFirstDayOfWeek(DayOfWeek day)
        {
            SPRegionalSettings settings = GetCurrentReginalSettings();
            return IsFirstDayOfWeek(day, settings);
        }

        /// <summary>
        /// 是不是该周的第一天
        /// </summary>
        public static bool IsFirstDayOfWeek(DayOfWeek day, SPRegionalSettings settings)
        {
            int firstDay = (int)settings.FirstDayOfWeek;
            int currentDay = (int)day;
            return currentDay == firstDay;
        }

        public DateTime GetMonthBeginDate(DateTime calendarDate)
        {
            // Steps back to day 1 of the month as counted by dateOptions.Calendar (day 15 steps
            // back 14 days), then back to that week's start. The result is the first date of a
            // month grid.
            int calendarDay = dateOptions.Calendar.GetDayOfMonth(calendarDate);
            DateTime firstDayOfMonth = calendarDate.AddDays(1 - calendarDay);
            return GetWeekBeginDate(firstDayOfMonth);
        }

        public DateTime GetWeekBeginDate(DateTime weekDay)
        {
            int firstDayOfWeek = dateOptions.FirstDayOfWeek;
            int currentDay = ((int)weekDay.DayOfWeek);
            // Days back to the week start, wrapping below zero. With a Monday start (1) and a
            // Sunday (0), 0-1 is negative, so 7+0-1=6 days back, which lands on Monday; the time
            // of day is dropped.
            int interval = currentDay - firstDayOfWeek < 0 ? 7 + currentDay - firstDayOfWeek : currentDay - firstDayOfWeek;
            return weekDay.Date.AddDays(-interval);
        }

        public DateTime GetWeekEndDate(DateTime weekDay)
        {
            // Returns the week start plus 7 days, which is the first day of the following week.
            return GetWeekBeginDate(weekDay).AddDays(7);
        }

        #region Private Method

        private static SPRegionalSettings GetCurrentReginalSettings()
        {
            SPRegionalSettings settings = null;

            // User settings win. The web's settings are used when there is no current user or the
            // user has none, and the context's settings only when there is no web.
            if (SPContext.Current.Web != null)
            {
                if (SPContext.Current.Web.CurrentUser != null)
                {
                    settings = SPContext.Current.Web.CurrentUser.RegionalSettings;
                }

                if (settings == null)
                {
                    settings = SPContext.Current.Web.RegionalSettings;
                }
            }
            else
            {
                settings = SPContext.Current.RegionalSettings;
            }

            return settings;
        }
        #endregion
    }
}
