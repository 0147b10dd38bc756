/*
 * Builds a TraceUtility under a fixed log category, using the default severity TraceProvider reads
 * for a fixed configuration key on each call.
 */
using ElriFen.SharePoint.Logging;

namespace ElriFen.SharePoint.Util
{
    class TraceUtil
    {
        private const string LogCategory = "ElriFen SharePoint";
        private const string LogConfigurationKey = "SPB_SP";

        public static TraceUtility GetTraceUtility()
        {
            TraceProvider.TraceSeverity severity = TraceProvider.GetDefaultTraceSeverity(LogConfigurationKey);
            return TraceUtility.GetInstance(LogCategory, severity);
        }
    }
}
