using System;
using System.Configuration;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint.Logging
{
    /// <summary>
    /// Writes the products' trace messages to the SharePoint trace (ULS) log, where ULSLogReader reads them.
    /// A message is written between RegisterTraceProvider and UnregisterTraceProvider.
    /// </summary>
    public static class TraceProvider
    {
        /// <summary>
        /// Ordered from least to most detailed; None lets everything through.
        /// </summary>
        public enum TraceSeverity
        {
            None = 0,
            Exception = 1,
            Verbose = 2
        }

        private static readonly object sync = new object();
        private static int registrations;

        /// <summary>
        /// The severity set for the product's configuration key (an appSettings entry), Exception when unset.
        /// </summary>
        public static TraceSeverity GetDefaultTraceSeverity(string configurationKey)
        {
            string setting = ConfigurationManager.AppSettings[configurationKey];
            TraceSeverity severity;
            if (!string.IsNullOrEmpty(setting) && Enum.TryParse(setting.Trim(), true, out severity))
            {
                return severity;
            }
            return TraceSeverity.Exception;
        }

        public static void RegisterTraceProvider()
        {
            lock (sync)
            {
                registrations++;
            }
        }

        public static void UnregisterTraceProvider()
        {
            lock (sync)
            {
                if (registrations > 0)
                {
                    registrations--;
                }
            }
        }

        public static void WriteTrace(uint tag, TraceSeverity level, Guid correlation, string exeName, string area, string category, string message)
        {
            lock (sync)
            {
                if (registrations == 0)
                {
                    throw new InvalidOperationException("The trace provider is not registered.");
                }
            }
            SPDiagnosticsCategory diagnosticsCategory = new SPDiagnosticsCategory(category, Microsoft.SharePoint.Administration.TraceSeverity.None, EventSeverity.None);
            new SPDiagnosticsArea(area, new[] { diagnosticsCategory });
            Microsoft.SharePoint.Administration.TraceSeverity severity =
                level == TraceSeverity.Exception ? Microsoft.SharePoint.Administration.TraceSeverity.Unexpected : Microsoft.SharePoint.Administration.TraceSeverity.Verbose;
            SPDiagnosticsService.Local.WriteTrace(tag, diagnosticsCategory, severity, "{0}", message);
        }
    }
}
