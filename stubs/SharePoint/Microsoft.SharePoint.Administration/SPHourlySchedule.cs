// Stand-in for Microsoft.SharePoint.Administration.SPHourlySchedule, which no registry serves: a job run every hour,
// starting in a window of minutes.
using System.Globalization;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPHourlySchedule : SPSchedule
    {
        public int BeginMinute { get; set; }

        public int EndMinute { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "hourly between {0} and {1}", BeginMinute, EndMinute);
        }
    }
}
