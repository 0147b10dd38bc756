/*
 * Waits for an approval to be handled by checking an item in the approval history list and running
 * its first enabled child again and again until that item is marked handled. Execute and the close
 * listener both go through TryNextIteration. That method stops when the activity is canceling or
 * faulting, or when validate finds the item handled. Otherwise it runs the child in a new
 * execution context. Each finished iteration's context is unsubscribed and completed before the
 * next one starts. When the loop stops, ApprovalResult holds whether the recorded outcome was
 * approved, and the activity closes.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using System;
using System.Workflow.ComponentModel;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Runtime.Activities
{
    public sealed class WaitForApprovalOutcomeActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        #region Properties
        public static DependencyProperty ApprovalPropertyProperty = DependencyProperty.Register("ApprovalProperty", typeof(ApprovalParameter), typeof(WaitForApprovalOutcomeActivity));
        public static DependencyProperty ApprovalResultProperty = DependencyProperty.Register("ApprovalResult", typeof(bool), typeof(WaitForApprovalOutcomeActivity));
        /// <summary>
        /// The ID of the approval history item that validate reads on every iteration.
        /// </summary>
        public static DependencyProperty ApprovalHistoryItemIDProperty = DependencyProperty.Register("ApprovalHistoryItemID", typeof(int), typeof(WaitForApprovalOutcomeActivity));
        /// <summary>
        /// Context supplies the site whose lists are searched for the approval history list.
        /// </summary>
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(WaitForApprovalOutcomeActivity));
        #endregion

        #region Initialization
        public WaitForApprovalOutcomeActivity() { }
        #endregion

        #region Dependency Properties
        public WorkflowContext Context
        {
            get
            {
                return (WorkflowContext)base.GetValue(ContextProperty);
            }
            set
            {
                base.SetValue(ContextProperty, value);
            }
        }

        public bool ApprovalResult
        {
            get
            {
                return (bool)GetValue(ApprovalResultProperty);
            }
            set
            {
                SetValue(ApprovalResultProperty, value);
            }
        }


        public ApprovalParameter ApprovalProperty
        {
            get
            {
                return (ApprovalParameter)GetValue(ApprovalPropertyProperty);
            }

            set
            {
                this.SetValue(ApprovalPropertyProperty, value);
            }
        }

        public int ApprovalHistoryItemID
        {
            get
            {
                return (int)GetValue(ApprovalHistoryItemIDProperty);
            }
            set
            {
                SetValue(ApprovalHistoryItemIDProperty, value);
            }
        }
        #endregion


        #region Workflow Execution

        /// <summary>
        /// Looks up the running iteration through the execution context of the first enabled child.
        /// With no child or no active iteration, the activity closes at once. Otherwise any
        /// Executing iteration is canceled and the result is Canceling. The iteration's close then
        /// reaches OnEvent, whose TryNextIteration sees Canceling, returns false and closes the
        /// activity.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }
            if (this.EnabledActivities.Count == 0)
            {
                return ActivityExecutionStatus.Closed;
            }
            Activity key = this.EnabledActivities[0];
            ActivityExecutionContext context = executionContext.ExecutionContextManager.GetExecutionContext(key);
            if (context == null)
            {
                return ActivityExecutionStatus.Closed;
            }
            if (context.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                context.CancelActivity(context.Activity);
            }
            return ActivityExecutionStatus.Canceling;
        }

        /// <summary>
        /// Runs the first iteration, or closes right away if the history item is already handled.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }
            if (this.TryNextIteration(executionContext))
            {
                return ActivityExecutionStatus.Executing;
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Returns true while the approval is still pending, which means keep looping. When the
        /// IsHandled field reads "true" in any letter case, ApprovalResult becomes true only if the
        /// Outcome field text equals ApprovalOutcome.approved's name, and false is returned so the
        /// loop ends.
        /// </summary>
        private bool validate()
        {
            bool result = true;
            // The list is looked up by its name and the item by ID on every call, so each
            // iteration sees the item's current field values.
            SPList approvalHistoryList = Context.Web.Lists[Common.ApprovalHistory.ApprovalHistoryListName];
            SPListItem historyItem = approvalHistoryList.Items.GetItemById(ApprovalHistoryItemID);
            if (historyItem[Common.ApprovalHistory.FieldIsHandled].ToString().ToLower() ==
                "true")
            {
                ApprovalResult =
                    historyItem[Common.ApprovalHistory.FieldOutcome].ToString() ==
                    ApprovalOutcome.approved.ToString();
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Handles the close of one iteration. Unregistering first stops the finished instance from
        /// calling back again. Completing its execution context releases that spawned context
        /// before a new one is created for the next iteration.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            if (context == null)
            {
                throw new ArgumentException("Error_SenderMustBeActivityExecutionContext", "sender");
            }
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            ActivityExecutionContextManager executionContextManager = context.ExecutionContextManager;
            executionContextManager.CompleteExecutionContext(executionContextManager.GetExecutionContext(e.Activity));
            if (!this.TryNextIteration(context))
            {
                context.CloseActivity();
            }
        }

        /// <summary>
        /// Checks the status first, so a canceling or faulting activity never reads the list or
        /// starts a new iteration. A fresh execution context is created for each run, so the same
        /// child template can execute again after the previous instance has closed.
        /// </summary>
        private bool TryNextIteration(ActivityExecutionContext context)
        {
            if (this.ExecutionStatus == ActivityExecutionStatus.Canceling || this.ExecutionStatus == ActivityExecutionStatus.Faulting || !this.validate())
            {
                return false;
            }
            if (this.EnabledActivities.Count > 0)
            {
                ActivityExecutionContext iterationContext = context.ExecutionContextManager.CreateExecutionContext(this.EnabledActivities[0]);
                // The Closed subscription is made on the spawned instance, not the template,
                // because the instance is the one that runs and closes.
                iterationContext.Activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                iterationContext.ExecuteActivity(iterationContext.Activity);
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Gives the currently spawned instance of the first enabled child, or null when there is
        /// no child or no iteration is active.
        /// </summary>
        public Activity DynamicActivity
        {
            get
            {
                if (this.EnabledActivities.Count > 0)
                {
                    Activity[] dynamicActivities = this.GetDynamicActivities(this.EnabledActivities[0]);
                    if (dynamicActivities.Length > 0)
                    {
                        return dynamicActivities[0];
                    }
                }
                return null;
            }
        }
    }
}
