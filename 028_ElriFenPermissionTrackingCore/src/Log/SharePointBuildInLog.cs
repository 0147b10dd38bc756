/*
 * Writes messages to the SharePoint unified logging service under one diagnostics category. By
 * default this is "ElriFen Category" with Unexpected trace severity and Error event severity.
 */
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.DependencyInjection;

namespace ElriFen.PermissionTracking.Core.Log
{
    public class SharePointBuildInLog : ILog
    {
        private readonly string categoryName;

        private readonly EventSeverity eventSeverity;

        private readonly TraceSeverity traceSeverity;

        public SharePointBuildInLog()
        {
            this.categoryName = "ElriFen Category";
            this.traceSeverity = TraceSeverity.Unexpected;
            this.eventSeverity = EventSeverity.Error;
        }

        public SharePointBuildInLog(string categoryName, TraceSeverity traceSeverity, EventSeverity eventSeverity)
        {
            this.categoryName = categoryName;
            this.traceSeverity = traceSeverity;
            this.eventSeverity = eventSeverity;
        }

        public void Write(string message)
        {
            // A new category object is built on each call from the stored values. The message
            // itself is always written at Unexpected severity with ID 0, whatever traceSeverity
            // holds.
            SPDiagnosticsService.Local.WriteTrace(0u, new SPDiagnosticsCategory(this.categoryName, this.traceSeverity, this.eventSeverity), TraceSeverity.Unexpected, message, new object[0]);
        }
    }
}
