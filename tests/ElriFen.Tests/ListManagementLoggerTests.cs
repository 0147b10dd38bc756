/*
 * Opens a throwaway farm whose LogLocation is a new temporary folder, then throws an exception,
 * catches it and passes it to Logger.Log. Afterwards it reads every .log file under that folder
 * and expects exactly one line with the exception's message, and that line must also carry the
 * product category and the exception's type name.
 */
using System;
using System.IO;
using System.Linq;
using ElriFen.ListManagement.Core;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's Logger, which the List Management products (022, 023) call when an item fails: the error goes to
    /// the farm's ULS log under the products' category.</summary>
    public class ListManagementLoggerTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, so runs never read each other's
        /// log files; Dispose removes the whole tree.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lm-log-" + Guid.NewGuid().ToString("N"));

        public ListManagementLoggerTests()
        {
            Directory.CreateDirectory(folder);
            string farm = Path.Combine(folder, "farm.xml");
            File.WriteAllText(farm, "<Farm Id=\"" + Guid.NewGuid() + "\" LogLocation=\"" + Path.Combine(folder, "LOGS") + "\" />");
            // The test finds the entries only under this farm's LogLocation, so the farm has to be
            // opened before the test body logs anything.
            SPFarm.Open(farm);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFailureIsWrittenToTheUlsLog()
        {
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
            // Assert.Single also fails when the message appears on two lines, so a logger that
            // wrote the entry twice would fail here too.
            string entry = Assert.Single(lines, line => line.Contains("The file Contracts/a.txt is checked out."));
            Assert.Contains("ElriFen List Management", entry);
            Assert.Contains("InvalidOperationException", entry);
        }
    }
}
