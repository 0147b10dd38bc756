/*
 * Converts recurrence dates between an original SharePoint time zone and a local one, with an
 * optional correction for ranges that cross two daylight-saving adjustment rules of the original
 * zone. The constructor records both zones and decides, from the range bounds, whether the
 * correction applies; that sets the shared fields problematic, ruleForStart and rules. ToLocal
 * adds the gap from CalculateGap and then converts through UTC. ToOriginal converts through UTC
 * first and then subtracts the gap, so the two run the same steps in reverse order.
 * TransitionTimeToDate turns a rule's transition into a concrete date and caches it per converter
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint;

namespace ElriFen.Calendar.DataAccess
{
    class RecurrenceTimeZoneConverter
    {
        /// <summary>
        /// Keyed by originalTimeZone.ID; each value is passed to
        /// TimeZoneInfo.FindSystemTimeZoneById. An ID with no entry throws KeyNotFoundException,
        /// which CheckIfProblematicTimeZone catches, so the converter then runs without the gap
        /// correction.
        /// </summary>
        private static Dictionary<int, string> TimeZoneConvertDictionary = new Dictionary<int, string>() { 
            {39, "Dateline Standard Time"},
            {16, "Samoa Standard Time"},
            {15, "Hawaiian Standard Time"},
            {14, "Alaskan Standard Time"},
            {13, "Pacific Standard Time"},
            {78, "Pacific Standard Time (Mexico)"},
            {38, "US Mountain Standard Time"},
            {77, "Mountain Standard Time (Mexico)"},
            {12, "Mountain Standard Time"},
            {55, "Central America Standard Time"},
            {11, "Central Standard Time"},
            {37, "Central Standard Time (Mexico)"},
            {36, "Canada Central Standard Time"},
            {35, "SA Pacific Standard Time"},
            {10, "Eastern Standard Time"},
            {34, "US Eastern Standard Time"},
            {88, "Venezuela Standard Time"},
            {9, "Atlantic Standard Time"},
            {33, "SA Western Standard Time"},
            {81, "Central Brazilian Standard Time"},
            {65, "Pacific SA Standard Time"},
            {28, "Newfoundland Standard Time"},
            {8, "E. South America Standard Time"},
            {85, "Argentina Standard Time"},
            {32, "SA Eastern Standard Time"},
            {60, "Greenland Standard Time"},
            {90, "Montevideo Standard Time"},
            {30, "Mid-Atlantic Standard Time"},
            {29, "Azores Standard Time"},
            {53, "Cape Verde Standard Time"},
            {86, "Morocco Standard Time"},
            {2, "GMT Standard Time"},
            {31, "Greenwich Standard Time"},
            {4, "W. Europe Standard Time"},
            {6, "Central Europe Standard Time"},
            {3, "Romance Standard Time"},
            {57, "Central European Standard Time"},
            {69, "W. Central Africa Standard Time"},
            {79, "Jordan Standard Time"},
            {5, "GTB Standard Time"},
            {80, "Middle East Standard Time"},
            {49, "Egypt Standard Time"},
            {50, "South Africa Standard Time"},
            {59, "FLE Standard Time"},
            {27, "Israel Standard Time"},
            {7, "E. Europe Standard Time"},
            {83, "Namibia Standard Time"},
            {26, "Arabic Standard Time"},
            {74, "Arab Standard Time"},
            {51, "Russian Standard Time"},
            {56, "E. Africa Standard Time"},
            {82, "Georgian Standard Time"},
            {25, "Iran Standard Time"},
            {24, "Arabian Standard Time"},
            {54, "Azerbaijan Standard Time"},
            {89, "Mauritius Standard Time"},
            {84, "Caucasus Standard Time"},
            {48, "Afghanistan Standard Time"},
            {58, "Ekaterinburg Standard Time"},
            {87, "Pakistan Standard Time"},
            {47, "West Asia Standard Time"},
            {23, "India Standard Time"},
            {66, "Sri Lanka Standard Time"},
            {62, "Nepal Standard Time"},
            {46, "N. Central Asia Standard Time"},
            {71, "Central Asia Standard Time"},
            {61, "Myanmar Standard Time"},
            {22, "SE Asia Standard Time"},
            {64, "North Asia Standard Time"},
            {45, "China Standard Time"},
            {63, "North Asia East Standard Time"},
            {21, "Singapore Standard Time"},
            {73, "W. Australia Standard Time"},
            {75, "Taipei Standard Time"},
            {20, "Tokyo Standard Time"},
            {72, "Korea Standard Time"},
            {70, "Yakutsk Standard Time"},
            {19, "Cen. Australia Standard Time"},
            {44, "AUS Central Standard Time"},
            {18, "E. Australia Standard Time"},
            {76, "AUS Eastern Standard Time"},
            {43, "West Pacific Standard Time"},
            {42, "Tasmania Standard Time"},
            {68, "Vladivostok Standard Time"},
            {41, "Central Pacific Standard Time"},
            {17, "New Zealand Standard Time"},
            {40, "Fiji Standard Time"},
            {67, "Tonga Standard Time"}
        };

        private SPTimeZone localTimeZone;
        private SPTimeZone originalTimeZone;

        /// <summary>
        /// Special case #1: Adelaide (South Australia)
        /// Under this special case, the lastest DST day is 5-Mar-2006, while the DST start day 
        /// in 2007 is 4-Mar-2007. They are already very close, and there will be an offset gap from
        /// 4-Mar-2007 to6-Mar-2007. This gap should be removed.
        /// Area: Australia (SA)
        /// </summary>
        private bool problematic;
        /// <summary>
        /// The adjustment rule whose date range holds rangeBegin; it is set only when problematic
        /// becomes true.
        /// </summary>
        private TimeZoneInfo.AdjustmentRule ruleForStart;
        /// <summary>
        /// Every adjustment rule except ruleForStart, kept in their original order; this is what
        /// CalculateGap searches for later dates.
        /// </summary>
        private TimeZoneInfo.AdjustmentRule[] rules;
        /// <summary>
        /// Keys look like "S:1:2007", built from the start/end flag, the caller's index and the
        /// year only.
        /// </summary>
        private Dictionary<string, DateTime> cacheDaylight = new Dictionary<string, DateTime>();

        /// <summary>
        /// rangeBegin and rangeEnd are used only to decide whether the gap correction is on; they
        /// do not limit which dates may be converted later.
        /// </summary>
        internal RecurrenceTimeZoneConverter(SPTimeZone originalTimeZone, SPTimeZone localTimeZone, DateTime rangeBegin, DateTime rangeEnd)
        {
            this.localTimeZone = localTimeZone;
            this.originalTimeZone = originalTimeZone;
            CheckIfProblematicTimeZone(rangeBegin, rangeEnd);
        }

        /// <summary>
        /// Assumes problematic is true, since ruleForStart is read at once. It returns zero unless
        /// the date falls after ruleForStart ends and inside another rule. Otherwise it compares
        /// the date against the daylight window of each rule in the same year. In the later rule's
        /// daylight time but not the start rule's, the result is that rule's DaylightDelta, e.g.
        /// +1h. In the reverse case it is minus the start rule's delta.
        /// </summary>
        private TimeSpan CalculateGap(DateTime date)
        {
            if (ruleForStart.DateEnd < date.Date)
            {
                //Find the corresponded rule value.
                int index = FindRuleIndex(rules, date);
                if (index == -1)
                    return TimeSpan.Zero;

                //Find the DST beginning days of SA and the specific time zone for the start/end of last year.
                DateTime saDaylightStart = TransitionTimeToDate(date.Year, ruleForStart.DaylightTransitionStart, true, 1);
                DateTime saDaylightEnd = TransitionTimeToDate(date.Year, ruleForStart.DaylightTransitionEnd, false, 1);

                DateTime sevenSeasDaylightStart = TransitionTimeToDate(date.Year, rules[index].DaylightTransitionStart, true, 2);
                DateTime sevenSeasDaylightEnd = TransitionTimeToDate(date.Year, rules[index].DaylightTransitionEnd, false, 2);

                // When the start transition comes after the end transition in the calendar year,
                // the window wraps over New Year. For example, starting in October and ending in
                // March, a date in January counts as inside through the OR branch.
                bool isInSASectionTime = saDaylightStart <= saDaylightEnd
                    ? (saDaylightStart <= date && date <= saDaylightEnd)
                    : (saDaylightStart <= date || date <= saDaylightEnd);
                bool isInSevenSeasSectionTime = sevenSeasDaylightStart <= sevenSeasDaylightEnd
                    ? (sevenSeasDaylightStart <= date && date <= sevenSeasDaylightEnd)
                    : (sevenSeasDaylightStart <= date || date <= sevenSeasDaylightEnd);
                if (!isInSASectionTime && isInSevenSeasSectionTime)
                    return rules[index].DaylightDelta;
                else if (isInSASectionTime && !isInSevenSeasSectionTime)
                    return -ruleForStart.DaylightDelta;

            }
            return TimeSpan.Zero;

        }
        /// <summary>
        /// Any exception, such as an unmapped ID or a zone unknown to the system, is swallowed and
        /// leaves problematic false. Zones without daylight saving, or with one rule or none, are
        /// never marked.
        /// </summary>
        private void CheckIfProblematicTimeZone(DateTime start, DateTime end)
        {
            try
            {
                string key = TimeZoneConvertDictionary[originalTimeZone.ID];
                TimeZoneInfo info = TimeZoneInfo.FindSystemTimeZoneById(key);
                if (info.SupportsDaylightSavingTime)
                {
                    TimeZoneInfo.AdjustmentRule[] adjustmentRules = info.GetAdjustmentRules();
                    if (adjustmentRules.Length <= 1)
                        return;

                    int startIndex = FindRuleIndex(adjustmentRules, start);
                    int endIndex = FindRuleIndex(adjustmentRules, end);
                    // A date outside every rule gives -1. If start gets -1 there is no start rule,
                    // so the converter stays unproblematic.
                    if (startIndex != -1 && startIndex != endIndex)
                    {
                        // This also happens when end lies outside every rule, because endIndex is
                        // then -1 and differs from a valid startIndex.
                        problematic = true;
                        ruleForStart = adjustmentRules[startIndex];
                        List<TimeZoneInfo.AdjustmentRule> otherRules = new List<TimeZoneInfo.AdjustmentRule>();
                        for (int i = 0; i < adjustmentRules.Length; i++)
                        {
                            if (i != startIndex) otherRules.Add(adjustmentRules[i]);
                        }
                        rules = otherRules.ToArray();
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Returns the first rule whose DateStart..DateEnd range holds the date, with both ends
        /// inclusive, or -1 when none does.
        /// </summary>
        private int FindRuleIndex(TimeZoneInfo.AdjustmentRule[] rules, DateTime date)
        {
            for (int index = 0; index < rules.Length; index++)
            {
                // Only the calendar date is compared, so a time late on a rule's DateEnd day still
                // matches that rule.
                DateTime d = date.Date;
                if (rules[index].DateStart <= d
                    && rules[index].DateEnd >= d)
                    return index;
            }
            return -1;
        }
        internal DateTime ToLocal(DateTime date)
        {
            // The gap is added to the date in original-zone time, before the zone conversion.
            if (problematic) date = date + CalculateGap(date);
            // With equal IDs no UTC round trip is made, and only the gap, if any, changes the
            // date.
            if (localTimeZone.ID != originalTimeZone.ID)
            {
                date = originalTimeZone.LocalTimeToUTC(date);
                date = localTimeZone.UTCToLocalTime(date);
            }
            return date;
        }
        internal DateTime ToOriginal(DateTime date)
        {
            if (localTimeZone.ID != originalTimeZone.ID)
            {
                date = localTimeZone.LocalTimeToUTC(date);
                date = originalTimeZone.UTCToLocalTime(date);
            }
            // The gap is subtracted after converting back, so it is computed from the
            // original-zone time, just as in ToLocal.
            if (problematic) date = date - CalculateGap(date);
            return date;
        }

        /// <summary>
        /// This function is to simulate what TransitionTimeToDate in TimeZoneInfo.cs
        /// for some information invisible in SP SDK.
        /// </summary>
        private DateTime TransitionTimeToDate(int year, TimeZoneInfo.TransitionTime transition, bool fStartDate, int index)
        {
            // A cached value is returned as is, even if a different transition is passed with the
            // same flag, index and year.
            DateTime retValue;
            string indexValue = string.Format(CultureInfo.InvariantCulture,
                    "{0}:{1}:{2}", fStartDate ? "S" : "E", index, year);
            if (cacheDaylight.ContainsKey(indexValue))
                return cacheDaylight[indexValue];

            if (transition.IsFixedDateRule)
            {
                // For fixed-date rules only Month and Day are used, so the result is at midnight
                // with no time of day.
                retValue = new DateTime(year, transition.Month, transition.Day);
            }
            else
            {
                // For floating rules the search starts on the first day of the month and moves
                // forward to the first matching weekday.
                retValue = new DateTime(year, transition.Month, 1);
                while (retValue.DayOfWeek != transition.DayOfWeek)
                {
                    retValue = retValue.AddDays(1.0);
                }
                // Adds Week - 1 weeks; Week 1 stays on the first occurrence.
                for (int i = 1; i != transition.Week; i++)
                {
                    retValue = retValue.AddDays(7.0);
                }
                // Steps back when the added weeks overflow the month. For example, Week 5 Sunday
                // in a month with four Sundays lands in the next month and moves back 7 days to
                // the last Sunday.
                while (retValue.Month != transition.Month)
                {
                    retValue = retValue.AddDays(-7.0);
                }

                // Only the hour and minute of TimeOfDay are added; seconds are dropped.
                DateTime time = transition.TimeOfDay;
                time = retValue.AddHours(time.Hour);
                retValue = time.AddMinutes(transition.TimeOfDay.Minute);
            }

            cacheDaylight[indexValue] = retValue;
            return retValue;
        }
    }
}
