// Stand-in for Microsoft.SharePoint.Administration.SPSchedule, which no registry serves: a timer job schedule,
// kept in the farm file as its text ("every 10 minutes between 0 and 59", "hourly between 0 and 59").
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.SharePoint.Administration
{
    public abstract partial class SPSchedule
    {
        /// <summary>The schedule a text written by ToString stands for; null for an empty text.</summary>
        internal static SPSchedule FromString(string scheduleString)
        {
            if (string.IsNullOrEmpty(scheduleString)) return null;
            Match m = Regex.Match(scheduleString, @"^every (\d+) minutes? between (\d+) and (\d+)$", RegexOptions.IgnoreCase);
            if (m.Success)
                return new SPMinuteSchedule { Interval = Number(m, 1), BeginSecond = Number(m, 2), EndSecond = Number(m, 3) };
            m = Regex.Match(scheduleString, @"^hourly between (\d+) and (\d+)$", RegexOptions.IgnoreCase);
            if (m.Success)
                return new SPHourlySchedule { BeginMinute = Number(m, 1), EndMinute = Number(m, 2) };
            throw new FormatException(string.Format("'{0}' is not a schedule.", scheduleString));
        }

        static int Number(Match m, int group) { return int.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture); }
    }
}
