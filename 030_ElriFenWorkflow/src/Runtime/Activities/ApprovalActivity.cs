/*
 * Runs the approval step of a published workflow as a plain sequence of built children: create the
 * history item and tasks, wait for the outcome, then run the matching branch. BeforeCreateChildren
 * adds the create step and the wait step. The branches collected in the ICompositeActivity list
 * are moved under a final outcome step by AfterCreateChildren. The children share this activity's
 * properties through ActivityBind on its name. So the item ID the create step writes is the one
 * the wait watches, and the Approved value the wait sets is the one the outcome step reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Runtime.Activities
{
    /// <summary>
    /// The approval step of a published workflow: it writes the approval history item and the
    /// approvers' tasks (and mails them), waits until the history item is handled (approved,
    /// rejected, or handled by the timeout), then runs its first branch when approved and its
    /// second one when rejected. The branches are the designer node's children.
    /// </summary>
    public class ApprovalActivity : SequenceActivity, IActivityBuilder, ICompositeActivity
    {
        /// <summary>
        /// Registered on this type so that children can bind to them by path; ApprovalHistoryItemID
        /// and Approved are filled in during the run.
        /// </summary>
        public static DependencyProperty ApprovalPropertyProperty = DependencyProperty.Register("ApprovalProperty", typeof(ApprovalParameter), typeof(ApprovalActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(ApprovalActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(ApprovalActivity));
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(ApprovalActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(ApprovalActivity));
        public static DependencyProperty ApprovalHistoryItemIDProperty = DependencyProperty.Register("ApprovalHistoryItemID", typeof(int), typeof(ApprovalActivity));
        public static DependencyProperty ApprovedProperty = DependencyProperty.Register("Approved", typeof(bool), typeof(ApprovalActivity));

        /// <summary>
        /// Holds the branches only between the two build calls; AfterCreateChildren moves them and
        /// empties it.
        /// </summary>
        private readonly List<Activity> branches = new List<Activity>();

        public ApprovalParameter ApprovalProperty
        {
            get { return (ApprovalParameter)GetValue(ApprovalPropertyProperty); }
            set { SetValue(ApprovalPropertyProperty, value); }
        }

        public WorkflowContext Context
        {
            get { return (WorkflowContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(WorkflowPropertiesProperty); }
            set { SetValue(WorkflowPropertiesProperty, value); }
        }

        public Hashtable WorkflowVariables
        {
            get { return (Hashtable)GetValue(WorkflowVariablesProperty); }
            set { SetValue(WorkflowVariablesProperty, value); }
        }

        public Hashtable WorkflowVariablesType
        {
            get { return (Hashtable)GetValue(WorkflowVariablesTypeProperty); }
            set { SetValue(WorkflowVariablesTypeProperty, value); }
        }

        /// <summary>The approval history item written for this run.</summary>
        public int ApprovalHistoryItemID
        {
            get { return (int)GetValue(ApprovalHistoryItemIDProperty); }
            set { SetValue(ApprovalHistoryItemIDProperty, value); }
        }

        /// <summary>The outcome, known once the history item is handled.</summary>
        public bool Approved
        {
            get { return (bool)GetValue(ApprovedProperty); }
            set { SetValue(ApprovedProperty, value); }
        }

        /// <summary>The approval history list of the workflow's web, whose item the wait watches.</summary>
        public Guid ApprovalHistoryListId
        {
            // Looked up by name in the context web on every read, so a web without that list makes
            // the read fail.
            get { return Context.Web.Lists[ApprovalHistory.ApprovalHistoryListName].ID; }
        }

        /// <summary>The builder puts the node's branches here; they go under the outcome step once built.</summary>
        List<Activity> ICompositeActivity.Activities
        {
            get { return branches; }
        }

        public void BeforeCreateChildren(RootWorkflowActivityWithData rootActivity)
        {
            // Each child's name is built from this step's name, which keeps names distinct when a
            // workflow has several approval steps.
            CreateApprovalHistoryAndSendEmailActivity create = new CreateApprovalHistoryAndSendEmailActivity(Name + "_Create");
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.ApprovalPropertyProperty, "ApprovalProperty");
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.ContextProperty, "Context");
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.WorkflowPropertiesProperty, "WorkflowProperties");
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesProperty, "WorkflowVariables");
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesTypeProperty, "WorkflowVariablesType");
            // The binding works both ways, so the item ID the create step sets becomes this step's
            // ApprovalHistoryItemID, which the later children read.
            Bind(create, CreateApprovalHistoryAndSendEmailActivity.ApprovalHistoryItemIDProperty, "ApprovalHistoryItemID");
            Activities.Add(create);

            WaitForApprovalOutcomeActivity wait = new WaitForApprovalOutcomeActivity();
            wait.Name = Name + "_Wait";
            Bind(wait, WaitForApprovalOutcomeActivity.ApprovalPropertyProperty, "ApprovalProperty");
            Bind(wait, WaitForApprovalOutcomeActivity.ContextProperty, "Context");
            Bind(wait, WaitForApprovalOutcomeActivity.ApprovalHistoryItemIDProperty, "ApprovalHistoryItemID");
            // The wait step writes the outcome into Approved, and the outcome step later reads it
            // from there.
            Bind(wait, WaitForApprovalOutcomeActivity.ApprovalResultProperty, "Approved");

            // The item-changed wait runs inside the wait step, watching the history item in the
            // list given by ApprovalHistoryListId.
            WaitForItemChangedActivity itemChanged = new WaitForItemChangedActivity();
            itemChanged.Name = Name + "_HistoryChanged";
            Bind(itemChanged, WaitForItemChangedActivity.__ContextProperty, "Context");
            Bind(itemChanged, WaitForItemChangedActivity.ItemIdProperty, "ApprovalHistoryItemID");
            Bind(itemChanged, WaitForItemChangedActivity.ListGuidProperty, "ApprovalHistoryListId");
            wait.Activities.Add(itemChanged);
            Activities.Add(wait);
        }

        public void AfterCreateChildren(RootWorkflowActivityWithData rootActivity)
        {
            // Added last, because a sequence runs its children in order and the outcome is known
            // only after the wait.
            ApprovalExcuteBranchActivity outcome = new ApprovalExcuteBranchActivity();
            outcome.Name = Name + "_Outcome";
            Bind(outcome, ApprovalExcuteBranchActivity.ApprovedProperty, "Approved");
            foreach (Activity branch in branches)
            {
                outcome.Activities.Add(branch);
            }
            // Each branch now has the outcome step as its parent, and the list no longer holds
            // them.
            branches.Clear();
            Activities.Add(outcome);
        }

        private void Bind(Activity activity, DependencyProperty property, string path)
        {
            // Every binding names this activity and a property path on it, so children read and
            // write this step's values.
            activity.SetBinding(property, new ActivityBind(Name, path));
        }
    }
}
