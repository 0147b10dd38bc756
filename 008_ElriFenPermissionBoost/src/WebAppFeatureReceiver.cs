/*
 * Installs two timer jobs on the web application that the feature is scoped to, and removes them
 * again. Activation first deletes any job with either title, then registers PermissionBoostJob to
 * run hourly and EnableWorkflowJob to run every 10 minutes. Deactivation deletes both by title.
 */
namespace ElriFen.PermissionBoost
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using System;

    public class WebAppFeatureReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPWebApplication webApplication = properties.Feature.Parent as SPWebApplication;

                // Existing jobs with either title are deleted before new ones are added, so
                // reactivation leaves a single copy of each.
                foreach (SPJobDefinition job in webApplication.JobDefinitions)
                {
                    if ((job.Title == PermissionBoostJob.JobTitle) || job.Title.Equals(EnableWorkflowJob.JobTitle))
                    {
                        job.Delete();
                    }
                }
                PermissionBoostJob permissionBoostJob = new PermissionBoostJob(webApplication)
                {
                    IsDisabled = false
                };
                // BeginMinute 0 and EndMinute 0x3b (59) let the hourly run start at any minute of
                // the hour.
                SPHourlySchedule hourlySchedule = new SPHourlySchedule();
                hourlySchedule.BeginMinute = 0;
                hourlySchedule.EndMinute = 0x3b;
                permissionBoostJob.Schedule = hourlySchedule;
                webApplication.JobDefinitions.Ensure(permissionBoostJob);
                EnableWorkflowJob enableWorkflowJob = new EnableWorkflowJob(webApplication)
                {
                    IsDisabled = false
                };
                // Runs every 10 minutes, starting at any second from 0 to 59 of the scheduled
                // minute.
                SPMinuteSchedule minuteSchedule = new SPMinuteSchedule();
                minuteSchedule.BeginSecond = 0;
                minuteSchedule.EndSecond = 0x3b;
                minuteSchedule.Interval = 10;
                enableWorkflowJob.Schedule = minuteSchedule;
                webApplication.JobDefinitions.Ensure(enableWorkflowJob);
            }
            catch
            {
                // Rethrows the original exception unchanged, so activation fails on the first
                // error.
                throw;
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPWebApplication webApplication = properties.Feature.Parent as SPWebApplication;
                // Removes both jobs by title; errors are rethrown as on activation.
                foreach (SPJobDefinition job in webApplication.JobDefinitions)
                {
                    if ((job.Title == PermissionBoostJob.JobTitle) || job.Title.Equals(EnableWorkflowJob.JobTitle))
                    {
                        job.Delete();
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done at install or uninstall; the jobs exist only between activation and
        /// deactivation.
        /// </summary>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
    }
}
