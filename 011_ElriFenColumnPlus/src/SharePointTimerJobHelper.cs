using System;
using System.Threading;
using Microsoft.SharePoint.Administration;

namespace ElriFen.ColumnPlus
{
  [CLSCompliant(false)]
  public static class SharePointTimerJobHelper
  {
    /// <summary>
    /// Titles are compared ignoring case across the job definitions of every farm service.
    /// </summary>
    private static bool IsJobDefined(SPFarm farm, string jobTitle)
    {
      foreach (SPService service in farm.Services)
      {
        foreach (SPJobDefinition jobDef in service.JobDefinitions)
        {
          if (string.Compare(jobDef.Title, jobTitle, StringComparison.OrdinalIgnoreCase) == 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    public static bool IsJobRunning(SPFarm farm, string jobTitle)
    {
      foreach (SPService service in farm.Services)
      {
        foreach (SPRunningJob job in service.RunningJobs)
        {
          if (string.Compare(job.JobDefinitionTitle, jobTitle, StringComparison.OrdinalIgnoreCase) == 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Waits for onetime job to finish.
    /// </summary>
    /// <param name="farm">The farm.</param>
    /// <param name="jobTitle">The job title.</param>
    /// <param name="maximumWaitTime">The maximum wait time.<remarks>unit:seconds</remarks></param>
    public static void WaitForOnetimeJobToFinish(SPFarm farm, string jobTitle, byte maximumWaitTime)
    {
      if (farm == null)
      {
        //Caller must provide valid instance
        throw new ArgumentNullException("farm");
      }
      else if (jobTitle == null)
      {
        throw new ArgumentNullException("jobTitle");
      }
      else if (String.IsNullOrEmpty(jobTitle))
      {
        throw new ArgumentException("The job title must be specified.", "jobTitle");
      }

      float waitTime = 0;//Unit:Second
      // The body runs at least once, so even a zero wait checks the job one time and sleeps 500
      // ms.
      do
      {
        //Naturally,the job is finished already if cannot find the job in timer service any longer.
        var isJobDefined = IsJobDefined(farm, jobTitle);
        if (!isJobDefined)
        {
          break;
        }
        // The running state is read but never affects the loop; only the job definition's presence
        // ends the wait.
        var isJobRunning = IsJobRunning(farm, jobTitle);
        Thread.Sleep(500);
        waitTime += 0.5f;
      } while (waitTime < maximumWaitTime); //Wait until the job finished or reach the maximum wait time
    }
  }
}
