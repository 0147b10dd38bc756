// Stand-in for Microsoft.SharePoint.Utilities.SimpleDate, which no registry serves: a date in some calendar
// (year, month, day, era), as SPIntlCal converts it.
namespace Microsoft.SharePoint.Utilities
{
    public partial struct SimpleDate
    {
        public SimpleDate(int year, int month, int day) : this(year, month, day, 0) { }

        public SimpleDate(int year, int month, int day, int era)
        {
            Year = year;
            Month = month;
            Day = day;
            Era = era;
        }

        public int Year { get; set; }

        public int Month { get; set; }

        public int Day { get; set; }

        public int Era { get; set; }

        public static bool operator ==(SimpleDate a, SimpleDate b)
        {
            return a.Year == b.Year && a.Month == b.Month && a.Day == b.Day && (a.Era == b.Era || a.Era == 0 || b.Era == 0);
        }

        public static bool operator !=(SimpleDate a, SimpleDate b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is SimpleDate && this == (SimpleDate)obj; }

        public override int GetHashCode() { return (Year * 13 + Month) * 32 + Day; }
    }
}
