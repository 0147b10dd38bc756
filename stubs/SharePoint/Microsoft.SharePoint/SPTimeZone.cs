// Stand-in for Microsoft.SharePoint.SPTimeZone, which no registry serves: a web's time zone, over .NET's
// TimeZoneInfo (the machine's zone when the web names none or an unknown one).
using System;

namespace Microsoft.SharePoint
{
    public partial class SPTimeZone
    {
        private readonly TimeZoneInfo zone;

        internal SPTimeZone(string id)
        {
            zone = TimeZoneInfo.Local;
            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    zone = TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (TimeZoneNotFoundException)
                {
                }
            }
        }

        /// <summary>The zone's number: its offset from UTC in minutes.</summary>
        public ushort ID
        {
            get { return (ushort)(zone.BaseUtcOffset.TotalMinutes + 720); }
        }

        public string DisplayName
        {
            get { return zone.DisplayName; }
        }

        public DateTime UTCToLocalTime(DateTime date)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), zone);
        }

        public DateTime LocalTimeToUTC(DateTime date)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), zone);
        }

        public DateTime ToLocalTime(DateTime date)
        {
            return date.Kind == DateTimeKind.Local ? date : UTCToLocalTime(date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime());
        }
    }
}
