// Stand-in for Microsoft.SharePoint.Administration.SPMinuteSchedule, which no registry serves: a job run every
// Interval minutes, starting in a window of seconds.
using System.Globalization;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPMinuteSchedule : SPSchedule
    {
        public int BeginSecond { get; set; }

        public int EndSecond { get; set; }

        public int Interval { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "every {0} minutes between {1} and {2}", Interval, BeginSecond, EndSecond);
        }
    }
}
