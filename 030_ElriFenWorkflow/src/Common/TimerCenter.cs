/*
 * Keeps a per-web list of timed subscriptions, plus a web-application timer job that calls the
 * web's AjaxHandler page every minute with _method=FireTimerEvent. SubscribeTimerEvent adds a row
 * holding the current time and a due date, and returns the row's item ID.
 * DeleteOverTimeSubscription removes rows whose due date has passed. EnsureList finds the list by
 * the job's name, creates it when the lookup fails, and hands it back through the caller's web.
 * InstallJob has to run before any events fire, and it adds the job only when none with the same
 * title exists.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Net;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.Workflow.Common
{
    internal partial class TimerCenter
    {
        /// <summary>
        /// 时间事件中心（SharePoint timer job 定时触发）
        /// </summary>
        public static readonly string ElriFenTimerCenterJob = "ElriFenTimeEventGeneratorJob";
        /// <summary>
        /// Column names in the subscription list. Both methods that write or read rows depend on
        /// them matching the list's fields.
        /// </summary>
        public static readonly string FieldSubscribeDate = "SubscribeDate";
        public static readonly string FieldDueDate = "DueDate";

        public class TimeEventGeneratorJob : SPAllSitesJobDefinition
        {
            public override void Execute(SPContentDatabase contentDatabase, SPJobState jobState)
            {
                // The base implementation is what drives ProcessSite for the sites of this content
                // database.
                base.Execute(contentDatabase, jobState);
            }
            /// <summary>
            /// SharePoint persisted objects need a parameterless constructor to be rebuilt from the
            /// configuration store.
            /// </summary>
            public TimeEventGeneratorJob()
            {
                this.Title = ElriFenTimerCenterJob;
            }
            public TimeEventGeneratorJob(SPWebApplication webApp)
                : base(ElriFenTimerCenterJob, webApp)
            {
                this.Title = ElriFenTimerCenterJob;
            }

            public override void ProcessSite(SPSite site, SPJobState jobState)
            {
                // The site is reopened by ID inside the elevated block, because objects created
                // outside it keep the original user's identity.
                SPSecurity.RunWithElevatedPrivileges(() =>
                {
                    using (SPSite elevatedSite = new SPSite(site.ID))
                    {
                        SPWebCollection webs = elevatedSite.AllWebs;
                        // Each web from AllWebs is disposed in the finally block. An exception
                        // from the request still leaves the loop, so later webs are not visited in
                        // that run.
                        foreach (SPWeb web in webs)
                        {
                            try
                            {
                                using (SPWeb currWeb = elevatedSite.OpenWeb(web.ID))
                                {

                                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(currWeb.Url + "/_layouts/ElriFen.Workflow/AjaxHandler.aspx?_method=FireTimerEvent");
                                    // The timer service's account signs in to a site that uses Windows authentication.
                                    request.Credentials = CredentialCache.DefaultCredentials;
                                    // The response is closed right away without reading its body.
                                    // Only the call itself matters.
                                    request.GetResponse().Close();
                                }
                            }
                            finally
                            {
                                web.Dispose();
                            }
                        }
                    }
                });
            }
        }

        public SPList GetTimerCenterList(SPWeb Web)
        {
            return EnsureList(Web);
        }

        public void DeleteOverTimeSubscription(SPWeb Web)
        {
            // Deletion runs elevated, so the current user needs no delete rights on the list.
            SPSecurity.CodeToRunElevated code = new SPSecurity.CodeToRunElevated(() =>
            {
                SPList list = GetTimerCenterList(Web);
                list.ParentWeb.AllowUnsafeUpdates = true;
                SPListItemCollection items = list.Items;
                // Walking from the last index down means deleting an item does not shift the
                // indexes still to be visited.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    SPListItem item = items[i];
                    // Compares against local time. A row with an empty DueDate makes the cast
                    // throw.
                    if (DateTime.Now >= (DateTime)item[FieldDueDate])
                    {
                        item.Delete();
                    }
                }
                list.ParentWeb.AllowUnsafeUpdates = false;
            });
            SPSecurity.RunWithElevatedPrivileges(code);
        }

        /// <summary>
        /// The new item's ID is assigned inside the delegate. RunWithElevatedPrivileges runs it
        /// before returning, so the returned value is that ID.
        /// </summary>
        public static int SubscribeTimerEvent(DateTime DueDate, SPWeb web)
        {
            int subscribeID = 0;
            SPSecurity.RunWithElevatedPrivileges(() =>
            {
                SPList timeEventCenterList = EnsureList(web);
                timeEventCenterList.ParentWeb.AllowUnsafeUpdates = true;
                SPItem item = timeEventCenterList.Items.Add();
                // SubscribeDate is stored as the local time's string form, while DueDate is stored
                // as a DateTime.
                item[FieldSubscribeDate] = DateTime.Now.ToString();
                item[FieldDueDate] = DueDate;
                item.Update();
                subscribeID = item.ID;
                timeEventCenterList.ParentWeb.AllowUnsafeUpdates = false;
            });
            return subscribeID;
        }

        /// <summary>
        /// The list indexer throws when no list with that title exists, and that exception is the
        /// cue to create the list with CreateTimerCenterJobList.
        /// </summary>
        private static SPList EnsureList(SPWeb web)
        {
            SPList timeEventCenterList;
            using (SPSite site = new SPSite(web.Site.ID))
            {
                using (SPWeb webContext = site.OpenWeb(web.ID))
                {
                    try
                    {
                        timeEventCenterList = webContext.Lists[ElriFenTimerCenterJob];
                    }
                    catch (Exception)
                    {
                        timeEventCenterList = CreateTimerCenterJobList(webContext);
                    }
                }
            }
            // The list is taken from the caller's web, which stays open after the site and web
            // opened here are disposed.
            return web.Lists[timeEventCenterList.ID];
        }

        public static void InstallJob(SPWebApplication webApp)
        {
            // Installation is keyed on the job title. A web application that already has a job
            // with that title gets no second one.
            foreach (SPJobDefinition job in webApp.JobDefinitions)
            {
                if (job.Title == ElriFenTimerCenterJob)
                {
                    return;
                }
            }

            // create new job.
            TimeEventGeneratorJob newJob = new TimeEventGeneratorJob(webApp);
            // Interval 1 runs the job every minute. The 0–59 second window lets SharePoint start
            // it at any second within that minute.
            SPMinuteSchedule schedule = new SPMinuteSchedule();
            schedule.BeginSecond = 0;
            schedule.EndSecond = 59;
            schedule.Interval = 1;

            newJob.Schedule = schedule;
            newJob.Update();
        }

        public static void UninstallJob(SPWebApplication webApp)
        {
            // Every job with the matching title is deleted, including any duplicates.
            foreach (SPJobDefinition job in webApp.JobDefinitions)
            {
                if (job.Title == ElriFenTimerCenterJob)
                {
                    job.Delete();
                }
            }
        }
    }
}
