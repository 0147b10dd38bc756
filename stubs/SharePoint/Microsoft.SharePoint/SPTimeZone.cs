// Stand-in for Microsoft.SharePoint.SPTimeZone, which no registry serves: a web's time zone: SharePoint's zone
// number (attribute TimeZone of the Web element) and the zone used for conversions (attribute TimeZoneId: a .NET
// time zone id; the machine's zone when absent or unknown).
using System;

namespace Microsoft.SharePoint
{
    public partial class SPTimeZone
    {
        private readonly TimeZoneInfo zone;

        internal SPTimeZone(ushort id, string zoneId)
        {
            ID = id;
            zone = TimeZoneInfo.Local;
            if (!string.IsNullOrEmpty(zoneId))
            {
                try
                {
                    zone = TimeZoneInfo.FindSystemTimeZoneById(zoneId);
                }
                catch (TimeZoneNotFoundException)
                {
                }
            }
        }

        /// <summary>SharePoint's number of the zone.</summary>
        public ushort ID { get; private set; }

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
