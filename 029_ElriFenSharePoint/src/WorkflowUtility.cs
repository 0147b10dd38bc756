/*
 * Helpers for SharePoint workflows. One selects an item's workflow instances by association and
 * state flags. Others enable disabled associations built on a given base template, in one list or
 * in every list of every web in a site. The rest write history events labelled with a fixed
 * outcome text. Each history writer swallows every exception, so a failed write never reaches the
 * caller. The overload taking activation properties is marked Conditional, so its calls are kept
 * only where DebugInfo is defined.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Security;


using Microsoft.SharePoint.Workflow;
using ElriFen.Common;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// Extend not offically support method
    /// </summary>
    public static class WorkflowUtility
    {
        /// <summary>
        /// Outcome labels written into history events by the three logging methods.
        /// </summary>
        private static string SUCCESS = "Success";
        private static string FAIL = "Failed";
        private static string DEBUG = "Debug Info";

        public static List<SPWorkflow> GetWorkflows(SPListItem item, Guid associationId, SPWorkflowState inclusiveFilterStates, SPWorkflowState exclusiveFilterStates)
        {
            List<SPWorkflow> workflows = new List<SPWorkflow>();

            foreach (SPWorkflow workflow in item.Workflows)
            {
                // The inclusive test needs every flag in inclusiveFilterStates to be set, and the
                // exclusive test needs none of exclusiveFilterStates to be set. None turns either
                // test off. For example, inclusive Running with exclusive Faulting keeps running
                // instances that are not faulting.
                if (workflow.AssociationId == associationId
                    && (inclusiveFilterStates == SPWorkflowState.None || (workflow.InternalState & inclusiveFilterStates) == inclusiveFilterStates)
                    && (exclusiveFilterStates == SPWorkflowState.None || (workflow.InternalState & exclusiveFilterStates) == SPWorkflowState.None))
                {
                    workflows.Add(workflow);
                }
            }

            return workflows;
        }

        public static void EnableWorkflowInList(SPList list, Guid baseTemplateId)
        {
            for (int i = 0; i < list.WorkflowAssociations.Count; i++)
            {
                SPWorkflowAssociation assocation = list.WorkflowAssociations[i];
                // Only disabled associations built on the given base template are changed, and
                // each one is saved separately. Running this twice changes nothing the second
                // time.
                if (assocation.BaseId == baseTemplateId && !assocation.Enabled)
                {
                    assocation.Enabled = true;
                    list.UpdateWorkflowAssociation(assocation);
                }
            }
        }

        public static void EnableWorkflowInSite(SPSite site, Guid baseTemplateId)
        {
            // AllWebs returns a new SPWeb on each iteration, and the using block disposes each one
            // after its lists are processed.
            foreach (SPWeb web in site.AllWebs)
            {
                using (web)
                {
                    for (int i = 0; i < web.Lists.Count; i++)
                    {
                        SPList list = web.Lists[i];

                        TryCatch.Run(delegate()
                        {
                            EnableWorkflowInList(list,baseTemplateId);
                        });
                    }
                }
            }
        }

        public static void WriteSuccessToHistoryLog(SPWeb web, Guid workflow, string description)
        {
            try
            {
                // Event type 0 and zero duration are passed along with the web's current user;
                // only the outcome text differs between the three writers.
                SPWorkflow.CreateHistoryEvent(web, workflow, 0, web.CurrentUser, TimeSpan.Zero,
                             SUCCESS,
                             description, string.Empty);
            }
            catch { }
        }

        public static void WriteFailToHistoryLog(SPWeb web, Guid workflow, string description)
        {
            try
            {
                SPWorkflow.CreateHistoryEvent(web, workflow, 0, web.CurrentUser, TimeSpan.Zero,
                             FAIL,
                             description, string.Empty);
            }
            catch { }
        }

        public static void WriteDebugInfoToHistoryLog(SPWeb web, Guid workflow, string description)
        {
            try
            {
                SPWorkflow.CreateHistoryEvent(web, workflow, 0, web.CurrentUser, TimeSpan.Zero,
                             DEBUG,
                             description, string.Empty);
            }
            catch { }
        }

        [System.Diagnostics.Conditional("DebugInfo")]
        public static void WriteDebugInfoToHistoryLog(SPWorkflowActivationProperties workflowProperty, string description)
        {
            try
            {
                // Web and WorkflowId come from the activation properties, and the outer try also
                // absorbs errors raised while reading them.
                WorkflowUtility.WriteDebugInfoToHistoryLog(workflowProperty.Web, workflowProperty.WorkflowId, description);
            }
            catch { }
        }
    }
}
