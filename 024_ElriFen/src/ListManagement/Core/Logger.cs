using System;
using ElriFen.SharePoint.Logging;

namespace ElriFen.ListManagement.Core
{
    /// <summary>
    /// The List Management products' error log (022, 023, 024): exceptions go to the SharePoint trace (ULS) log under the
    /// products' category, through 029's TraceUtility, at the severity set by the appSettings key "SPB_LM".
    /// </summary>
    public static class Logger
    {
        private const string Category = "ElriFen List Management";
        private const string ConfigurationKey = "SPB_LM";

        public static void Log(Exception ex)
        {
            TraceUtility.GetInstance(Category, TraceProvider.GetDefaultTraceSeverity(ConfigurationKey)).WriteTrace(ex);
        }
    }
}
