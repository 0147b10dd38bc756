using System;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionBoost.Features.ElriFen.PermissionBoost.Workflow.TimerJob
{
    /// <summary>
    /// This class handles events raised during feature activation and deactivation.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>
    [Guid("714eb71d-2162-408f-8526-23349f58c472")]
    public class PermissionTimerJobEventReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPWebApplication webApp = properties.Feature.Parent as SPWebApplication;

                // Any earlier job with the same title is removed first, so reactivating the
                // feature leaves one job, not duplicates.
                foreach (SPJobDefinition job in webApp.JobDefinitions)
                {
                    if (job.Title == PermissionBoostJob.JobTitle)
                    {
                        job.Delete();
                    }
                }

                PermissionBoostJob jobInstance = new PermissionBoostJob(webApp);
                jobInstance.IsDisabled = false;

                // Runs once an hour, starting at any minute in the full 0–59 window.
                SPHourlySchedule schedule = new SPHourlySchedule();
                schedule.BeginMinute = 0;
                schedule.EndMinute = 59;
                jobInstance.Schedule = schedule;

                webApp.JobDefinitions.Ensure(jobInstance);
            }
            catch
            {
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPWebApplication webApp = properties.Feature.Parent as SPWebApplication;

                foreach (SPJobDefinition job in webApp.JobDefinitions)
                {
                    if (job.Title == PermissionBoostJob.JobTitle)
                    {
                        job.Delete();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
