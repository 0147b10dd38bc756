/*
 * Runs a workflow step that waits until an approval is marked complete or its expected duration
 * has passed. If the deadline is reached first, it updates the approval history list item to show
 * it was handled automatically. It then sets IsApproved from the configured default outcome. All
 * inputs arrive through dependency properties, so they can be bound to values of other activities.
 * Execute returns Closed in both cases.
 */
using System;
using Microsoft.SharePoint;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Microsoft.SharePoint.WorkflowActions;
using System.Workflow.Activities.Rules;
using System.Workflow.Runtime;
using ElriFen.Workflow.Runtime;
using ElriFen.Workflow.Model.Activities;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class ApprovalTimeoutHandler: System.Workflow.ComponentModel.Activity
    {
        public ApprovalTimeoutHandler()
        {
        }

        /// <summary>
        /// Names the row in the approval history list that Execute updates on timeout, so it must
        /// match an existing item ID there.
        /// </summary>
        public static DependencyProperty ApprovalHistoryItemIDProperty = DependencyProperty.Register("ApprovalHistoryItemID", typeof(int), typeof( ApprovalTimeoutHandler));

        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context",
               typeof(Microsoft.SharePoint.WorkflowActions.WorkflowContext), typeof(ApprovalTimeoutHandler));

        public static DependencyProperty ApprovalPropertyProperty = DependencyProperty.Register("ApprovalProperty",
    typeof(Model.Activities.ApprovalParameter), typeof(ApprovalTimeoutHandler));

        public static DependencyProperty IsApprovedProperty = DependencyProperty.Register("IsApproved", typeof(bool), typeof(ApprovalTimeoutHandler));

        /// <summary>
        /// Controls the loop in Execute: the deadline check repeats until this is true, and Execute
        /// sets it to true itself on timeout.
        /// </summary>
        public bool ApprovalCompletion
        {
            get { return (bool)(this.GetValue(ApprovalCompletionProperty)); }
            set { this.SetValue(ApprovalCompletionProperty, value); }
        }

        public static DependencyProperty ApprovalCompletionProperty = DependencyProperty.Register("ApprovalCompletion", typeof(bool), typeof(ApprovalTimeoutHandler));

        public ApprovalParameter ApprovalProperty
        {
            get { return (ApprovalParameter)GetValue(ApprovalPropertyProperty); }
            set { SetValue(ApprovalPropertyProperty, value); }
        }

        public WorkflowContext Context
        {
            get
            {
                return (WorkflowContext)(this.GetValue(ContextProperty));
            }
            set
            {
                this.SetValue(ContextProperty, value);
            }
        }

        public int ApprovalHistoryItemID
        {
            get
            {
                return (int)(this.GetValue(ApprovalHistoryItemIDProperty));
            }
            set
            {
                this.SetValue(ApprovalHistoryItemIDProperty, value);
            }
        }

        /// <summary>
        /// Result for later activities, written only on the timeout path; otherwise it keeps
        /// whatever value it already had.
        /// </summary>
        public bool IsApproved
        {
            get
            {
                return (bool)GetValue(IsApprovedProperty);
            }
            set
            {
                SetValue(IsApprovedProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The single-argument TimeSpan constructor reads ExpectedDuration as ticks, so a value
            // of 600,000,000 sets the deadline 60 seconds from now.
            DateTime deadline = DateTime.Now + new TimeSpan(ApprovalProperty.ExpectedDuration);
            

            // If ApprovalCompletion is already true on entry, the loop is skipped and neither the
            // list item nor IsApproved changes.
            while (!(ApprovalCompletion))
            {
                if (DateTime.Now >= deadline)
                {
                    ApprovalCompletion = true;
                    SPList approvalHistoryList = Context.Web.Lists[ApprovalHistory.ApprovalHistoryListName];
                    SPListItem approvalHistoryListItem = approvalHistoryList.Items.GetItemById(ApprovalHistoryItemID);
                    approvalHistoryListItem[ApprovalHistory.FieldEndTime] = DateTime.Now;
                    // Marks the item as closed by the timeout rather than by a person; both values
                    // are stored as the strings shown.
                    approvalHistoryListItem[ApprovalHistory.FieldIsHandled] = "true";
                    approvalHistoryListItem[ApprovalHistory.FieldHandledMethod] = "auto";

                    // Without Update, the field changes stay on the in-memory item and are never
                    // saved to the list.
                    approvalHistoryListItem.Update();
                    // For example, a default outcome of approved gives true, and any other outcome
                    // gives false.
                    IsApproved= ApprovalProperty.DefaultApprovalOutcome == ApprovalOutcome.approved;                    
                    break;
                   
                }
            }
            return (ActivityExecutionStatus.Closed);
        }
    }
}
