/*
 * Runs at most one of its enabled child branches, chosen by the Approved flag: the first child
 * when it is true, the second when it is false. If no child fits, the activity closes at once.
 * When a branch is started, this activity subscribes to that branch's Closed event and stays
 * Executing. The listener then closes this activity when the branch finishes. Cancel passes
 * cancellation down to a running branch and reports Canceling until that branch has closed.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class ApprovalExcuteBranchActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        #region Initialization
        public ApprovalExcuteBranchActivity() { }
        public ApprovalExcuteBranchActivity(string name) : base(name) { }
        #endregion

        #region Properties
        /// <summary>
        /// Approved decides which branch Execute starts. It is read only at Execute time, so a
        /// later change does not switch branches.
        /// </summary>
        public static DependencyProperty ApprovedProperty = DependencyProperty.Register("Approved", typeof(bool), typeof(ApprovalExcuteBranchActivity));
        [ValidationOption(ValidationOption.Required)]
        public bool Approved
        {
            get
            {
                return (bool)this.GetValue(ApprovedProperty);
            }
            set
            {
                this.SetValue(ApprovedProperty, value);
            }
        }
        #endregion

        #region Execution

        /// <summary>
        /// Stops at the first child that is still busy. An Executing child is asked to cancel, and
        /// a Canceling or Faulting child is left to finish; either case returns Canceling. When no
        /// child is busy the result is Closed. For a canceled child, the Closed event registered in
        /// Execute reaches OnEvent, which then closes this activity.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            bool closeActivity = true;
            for (int i = 0; i < EnabledActivities.Count; i++)
            {
                Activity branch = EnabledActivities[i];
                if (branch.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    closeActivity = false;
                    executionContext.CancelActivity(branch);
                    break;
                }
                else if (branch.ExecutionStatus == ActivityExecutionStatus.Canceling || branch.ExecutionStatus == ActivityExecutionStatus.Faulting)
                {
                    closeActivity = false;
                    break;
                }
            }
            if (!closeActivity)
            {
                return ActivityExecutionStatus.Canceling;
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Example: with two children and Approved false, the second child runs and the result is
        /// Executing. With one child and Approved false, or with no children, nothing runs and the
        /// result is Closed.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }

            bool closeActivity = true;
            if (EnabledActivities.Count > 0)
            {
                BranchActivity activity = EnabledActivities[0] as BranchActivity;
                if (Approved)
                {
                    closeActivity = false;
                    // Registering before ExecuteActivity makes sure the branch's close is reported
                    // to OnEvent, which is the only place this activity closes after a branch has
                    // run.
                    activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                    executionContext.ExecuteActivity(activity);
                }
                else if (EnabledActivities.Count > 1)
                {
                    // The false branch is the second enabled child, used only when it exists.
                    activity = EnabledActivities[1] as BranchActivity;
                    closeActivity = false;
                    activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                    executionContext.ExecuteActivity(activity);
                }
            }
            if (!closeActivity)
            {
                return ActivityExecutionStatus.Executing;
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Called when the started branch closes, whether it completed or was canceled. The runtime
        /// passes this activity's execution context as the sender, and closing through it ends the
        /// activity.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {

            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            if (context == null)
            {
                throw new ArgumentException("Error_SenderMustBeActivityExecutionContext", "sender");
            }
            context.CloseActivity();
        }
        #endregion
    }
}
