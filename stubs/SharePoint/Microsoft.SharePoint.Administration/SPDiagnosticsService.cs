// Stand-in for Microsoft.SharePoint.Administration.SPDiagnosticsService, which no registry serves: writes trace
// lines in the ULS log format (tab-separated Timestamp, Process, TID, Area, Category, EventID, Level, Message,
// Correlation) to a daily file in LogLocation: the farm's LogLocation attribute, else the setup path's LOGS folder.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.Administration
{
    public sealed partial class SPDiagnosticsService
    {
        static readonly object sync = new object();

        SPDiagnosticsService() { }

        public static SPDiagnosticsService Local { get { return new SPDiagnosticsService(); } }

        public string LogLocation
        {
            get
            {
                SPFarm farm = SPFarm.Local;
                string location = farm == null ? null : SecurityXml.Get(farm.Xml, "LogLocation");
                return string.IsNullOrEmpty(location) ? SPUtility.GetGenericSetupPath("LOGS") : location;
            }
        }

        /// <summary>Writes the message (formatted with the data) when the severity is within the category's trace level.</summary>
        public void WriteTrace(uint id, SPDiagnosticsCategory category, TraceSeverity severity, string output, params object[] data)
        {
            if (category != null && category.TraceSeverity != TraceSeverity.None && severity > category.TraceSeverity) return;
            string message = data == null || data.Length == 0 ? output : string.Format(CultureInfo.InvariantCulture, output, data);
            string area = category == null || category.Area == null ? "Unknown" : category.Area.Name;
            string line = string.Join("\t",
                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture),
                Process.GetCurrentProcess().ProcessName,
                "0x" + Thread.CurrentThread.ManagedThreadId.ToString("X4", CultureInfo.InvariantCulture),
                area,
                category == null ? "Unknown" : category.Name,
                id.ToString(CultureInfo.InvariantCulture),
                severity.ToString(),
                (message ?? string.Empty).Replace("\t", " ").Replace("\r", " ").Replace("\n", " "),
                string.Empty);
            string folder = Environment.ExpandEnvironmentVariables(LogLocation);
            string file = Path.Combine(folder, Environment.MachineName + "-" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
            lock (sync)
            {
                Directory.CreateDirectory(folder);
                if (!File.Exists(file))
                    File.WriteAllText(file, "Timestamp\tProcess\tTID\tArea\tCategory\tEventID\tLevel\tMessage\tCorrelation" + Environment.NewLine);
                File.AppendAllText(file, line + Environment.NewLine);
            }
        }
    }
}
