/*
 * Works out the seven dates of the week that contains the selected date, aligned to the configured
 * first day of the week. InitWeekRange converts the selected date to a Julian day and steps back
 * to the week's start. It then fills weekDaysArray and the inherited start and end dates from the
 * Julian bounds. Selected and Today compare a date against the selected date and against the today
 * value captured at construction.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElriFen.Calendar
{
    internal class WeeklyRange : CalendarRange
    {
        // Fields
        private SimpleDate today;
        private int totalDays;
        private Array weekDaysArray;

        // Methods
        public WeeklyRange(DateOptions dateOpt, SimpleDate selectedDate) : base(dateOpt, selectedDate)
        {
            // Captured once, so Today compares against the date as it was at construction time.
            this.today = this.dateOptions.Today;
            this.totalDays = 7;
            this.InitWeekRange();
        }
        public bool Selected(SimpleDate currDateInWeek)
        {
            return currDateInWeek == this.selectedDate;
        }

        private void InitWeekRange()
        {
            SimpleDate weekStart = this.selectedDate;
            int julianDay = SPIntlCal.LocalToJulianDay(this.dateOptions.CalendarType, ref weekStart, this.dateOptions.HijriAdjustment);
            // A weekday number derived from the Julian day, compared below with FirstDayOfWeek.
            int weekDay = (julianDay + 1) % 7;
            int firstDayOfWeek = this.dateOptions.FirstDayOfWeek;
            int daysBack = 0;
            this.jdayStart = julianDay;
            if (weekDay != firstDayOfWeek)
            {
                // The number of days to step back to reach the week start. For example, weekDay 3
                // with FirstDayOfWeek 1 gives 2, and weekDay 0 with FirstDayOfWeek 1 gives (0 - 1
                // + 7) % 7 = 6.
                daysBack = ((weekDay - firstDayOfWeek) + 7) % 7;
                this.jdayStart -= daysBack;
            }
            try
            {
                SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, this.jdayStart, ref weekStart, this.dateOptions.HijriAdjustment);
            }
            catch
            {
                // Year -1 marks a start date that could not be converted, which switches the loop
                // below to converting each day from its own Julian day.
                weekStart.Year = -1;
            }
            // The range is inclusive, so the start plus 7 minus 1 is the last day.
            this.jdayEnd = (this.jdayStart + this.totalDays) - 1;
            SimpleDate weekEnd = this.selectedDate;
            try
            {
                SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, this.jdayEnd, ref weekEnd, this.dateOptions.HijriAdjustment);
            }
            catch
            {
                weekEnd.Year = -1;
            }
            if (this.weekDaysArray == null)
            {
                // Allocated only once, with one slot per day.
                this.weekDaysArray = Array.CreateInstance(typeof(SimpleDate), this.totalDays);
            }
            SimpleDate dayDate = weekStart;
            for (int i = 0; i < this.totalDays; i++)
            {
                try
                {
                    // With a valid start, each day is the start plus i days; otherwise each day is
                    // converted from jdayStart + i.
                    if (weekStart.Year > -1)
                    {
                        this.weekDaysArray.SetValue(this.dateOptions.AddDays(weekStart, i), i);
                        continue;
                    }
                    SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, this.jdayStart + i, ref dayDate, this.dateOptions.HijriAdjustment);
                    this.weekDaysArray.SetValue(dayDate, i);
                }
                catch (Exception)
                {
                    // A day that cannot be converted is stored with Year -1.
                    dayDate.Year = -1;
                    this.weekDaysArray.SetValue(dayDate, i);
                }
            }
            // These conversions are not inside a try block, so a failure here propagates out of
            // the constructor.
            SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, this.jdayStart, ref this.startDate, this.dateOptions.HijriAdjustment);
            SPIntlCal.JulianDayToLocal(this.dateOptions.CalendarType, this.jdayEnd, ref this.endDate, this.dateOptions.HijriAdjustment);
        }
        public bool Today(SimpleDate currDateInWeek)
        {
            return currDateInWeek == this.today;
        }

        // Properties
        public IList WeekDaysArray
        {
            get
            {
                return this.weekDaysArray;
            }
        }
    }
}
