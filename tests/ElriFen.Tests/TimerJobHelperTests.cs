// Column Plus (011): the timer-job helper waits for a one-time job of the farm's services to be done (its definition
// gone) for at most the given time, and tells whether a job runs now. The farm is written by the test.
using System;
using System.Diagnostics;
using System.IO;
using ElriFen.ColumnPlus;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// xUnit makes a new instance for every test and disposes it, so each test gets its own farm
    /// file and the file is deleted afterwards.
    /// </summary>
    public class TimerJobHelperTests : IDisposable
    {
        readonly string farmPath = Path.Combine(Path.GetTempPath(), "timerjobhelper-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly SPFarm farm;

        public TimerJobHelperTests()
        {
            // The farm has one service holding one job definition titled "Import once", which the
            // waits below look for.
            File.WriteAllText(farmPath, @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""" + Guid.NewGuid() + @""" DefaultUser=""ELRIFEN\administrator"">
  <Services>
    <Service Id=""" + Guid.NewGuid() + @""" Name=""Imports"">
      <JobDefinitions>
        <JobDefinition Id=""" + Guid.NewGuid() + @""" Name=""ImportOnce"" Title=""Import once"" Type=""ElriFen.Tests.NoSuchJob, ElriFen"" />
      </JobDefinitions>
    </Service>
  </Services>
</Farm>");
            farm = SPFarm.Open(farmPath);
        }

        public void Dispose()
        {
            File.Delete(farmPath);
        }

        [Fact]
        public void WaitsWhileTheOneTimeJobIsDefinedAndNoLongerOnceItIsGone()
        {
            Stopwatch gone = Stopwatch.StartNew();
            // No job is titled "Another job", so the wait returns at once, well under two seconds
            // despite its 5-second limit.
            SharePointTimerJobHelper.WaitForOnetimeJobToFinish(farm, "Another job", 5);
            Assert.True(gone.ElapsedMilliseconds < 2000, gone.ElapsedMilliseconds.ToString());

            Stopwatch defined = Stopwatch.StartNew();
            // The title is matched regardless of case. The definition never goes away, so the call
            // waits out its full 2 seconds; 1900 ms leaves room for timer slack.
            SharePointTimerJobHelper.WaitForOnetimeJobToFinish(farm, "IMPORT ONCE", 2);
            Assert.True(defined.ElapsedMilliseconds >= 1900, defined.ElapsedMilliseconds.ToString());

            // A job that is defined is not thereby running.
            Assert.False(SharePointTimerJobHelper.IsJobRunning(farm, "Import once"));
        }

        [Fact]
        public void NeedsAFarmAndAJobTitle()
        {
            // A null farm or a null title throws ArgumentNullException; an empty title throws
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => SharePointTimerJobHelper.WaitForOnetimeJobToFinish(null, "Import once", 1));
            Assert.Throws<ArgumentNullException>(() => SharePointTimerJobHelper.WaitForOnetimeJobToFinish(farm, null, 1));
            Assert.Throws<ArgumentException>(() => SharePointTimerJobHelper.WaitForOnetimeJobToFinish(farm, "", 1));
        }
    }
}
