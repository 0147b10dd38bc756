/*
 * Checks that the List Management logger writes a caught exception into the farm's ULS log folder
 * with its message, the products' category and the exception's type, and that the log reader
 * returns only the rows whose timestamps fall inside a time window, across several log files. The
 * constructor gives each test its own temporary folder and a one-line farm file whose LogLocation
 * points at a LOGS subfolder, and opens that farm before the test runs. Dispose deletes the whole
 * folder, logs included.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ElriFen.ListManagement.Core;
using ElriFen.SharePoint.Logging;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's Logger, which the List Management products (022, 023) call when an item fails: the error goes to
    /// the farm's ULS log under the products' category; 029's ULSLogReader reads the log back for a time window.</summary>
    public class ListManagementLoggerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and never
        /// reads another test's logs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lm-log-" + Guid.NewGuid().ToString("N"));

        public ListManagementLoggerTests()
        {
            Directory.CreateDirectory(folder);
            string farm = Path.Combine(folder, "farm.xml");
            // LogLocation is the only setting besides Id. The first test never creates LOGS, so
            // the logger must create it before Directory.GetFiles reads it.
            File.WriteAllText(farm, "<Farm Id=\"" + Guid.NewGuid() + "\" LogLocation=\"" + Path.Combine(folder, "LOGS") + "\" />");
            SPFarm.Open(farm);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFailureIsWrittenToTheUlsLog()
        {
            // The exception is really thrown and caught rather than only constructed, so it
            // carries a stack trace.
            try
            {
                throw new InvalidOperationException("The file Contracts/a.txt is checked out.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            string logs = Path.Combine(folder, "LOGS");
            string[] lines = Directory.GetFiles(logs, "*.log").SelectMany(File.ReadAllLines).ToArray();
            // Assert.Single fails if the message was logged twice or not at all, in any of the log
            // files.
            string entry = Assert.Single(lines, line => line.Contains("The file Contracts/a.txt is checked out."));
            Assert.Contains("ElriFen List Management", entry);
            Assert.Contains("InvalidOperationException", entry);
        }

        [Fact]
        public void TheLogReaderReturnsOnlyTheEntriesOfTheWindow()
        {
            string logs = Path.Combine(folder, "LOGS");
            Directory.CreateDirectory(logs);
            // a.log holds 10:00 and 11:00 and b.log holds 12:30 and 14:00. For the 10:30 to 13:00
            // window only 11:00 and 12:30 qualify, so the reader must drop rows from inside each
            // file, not only whole files.
            WriteLog(Path.Combine(logs, "a.log"), new DateTime(2024, 3, 5, 11, 0, 0), "03/05/2024 10:00:00.00", "03/05/2024 11:00:00.00");
            WriteLog(Path.Combine(logs, "b.log"), new DateTime(2024, 3, 5, 14, 0, 0), "03/05/2024 12:30:00.00", "03/05/2024 14:00:00.00");

            DataTable table = ULSLogReader.ReadElriFenLog(new DateTime(2024, 3, 5, 10, 30, 0), new DateTime(2024, 3, 5, 13, 0, 0));

            Assert.Equal(new[] { "03/05/2024 11:00:00.00", "03/05/2024 12:30:00.00" }, table.Rows.Cast<DataRow>().Select(row => (string)row["Timestamp"]));
        }

        static void WriteLog(string path, DateTime written, params string[] timestamps)
        {
            // A tab-separated header, then one row per timestamp in the same column order, with
            // Timestamp first.
            File.WriteAllLines(path, new[] { "Timestamp\tProcess\tTID\tArea\tCategory\tEventID\tLevel\tMessage\tCorrelation" }
                .Concat(timestamps.Select(time => time + "\tw3wp\t0x0001\tElriFen\tList\t0\tUnexpected\tat " + time + "\t")));
            // The file's write time is set to the time of its last entry.
            File.SetLastWriteTime(path, written);
        }
    }
}
