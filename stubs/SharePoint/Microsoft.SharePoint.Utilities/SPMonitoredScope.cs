// Stand-in for Microsoft.SharePoint.Utilities.SPMonitoredScope, which no registry serves: times a block of code
// and writes its duration to the trace log when disposed.
using System;
using System.Diagnostics;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Utilities
{
    public sealed partial class SPMonitoredScope : IDisposable
    {
        static readonly SPDiagnosticsCategory category =
            new SPDiagnosticsArea("SharePoint Foundation", new[] { new SPDiagnosticsCategory("Monitoring", TraceSeverity.Verbose, EventSeverity.Information) }).Categories["Monitoring"];

        readonly Stopwatch watch = Stopwatch.StartNew();

        readonly string name;

        public SPMonitoredScope(string name) { this.name = name; }

        public void Dispose()
        {
            watch.Stop();
            SPDiagnosticsService.Local.WriteTrace(0, category, TraceSeverity.Verbose, "Leaving Monitored Scope ({0}). Execution Time={1}", name, watch.Elapsed.TotalMilliseconds);
        }
    }
}
