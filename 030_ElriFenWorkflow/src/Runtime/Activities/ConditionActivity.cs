/*
 * Runs one of two branches of a workflow depending on a condition evaluated at run time. The
 * condition arrives as a serialized Condition in ConditionString. It is tested against the current
 * item, the workflow variables and their types, and the activation properties. A true result runs
 * the first enabled child and a false result runs the second, if there is one. The activity stays
 * Executing until that child closes, when the listener callback closes it. Any failure while
 * evaluating counts as false.
 */
using System;
using System.Collections;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using System.Workflow.ComponentModel;
using Activity = System.Workflow.ComponentModel.Activity;
using System.Workflow.Runtime;
using System.Diagnostics;

namespace ElriFen.Workflow.Runtime.Activities
{
    public sealed class ConditionActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {

        #region Properties

        /// <summary>
        /// Each value is held in a DependencyProperty so the workflow definition can bind it; the
        /// CLR properties below only read and write through GetValue and SetValue.
        /// </summary>
        public static DependencyProperty ConditionStringProperty = DependencyProperty.Register("ConditionString", typeof(string), typeof(ConditionActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(ConditionActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(ConditionActivity));
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(ConditionActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(ConditionActivity));


        public ConditionActivity()
        {
        }

        public ConditionActivity(string name)
            : base(name)
        {
        }

        public Hashtable WorkflowVariablesType
        {
            get
            {
                return (Hashtable)base.GetValue(ConditionActivity.WorkflowVariablesTypeProperty);
            }
            set
            {
                base.SetValue(ConditionActivity.WorkflowVariablesTypeProperty, value);
            }
        }

        public Hashtable WorkflowVariables
        {
            get
            {
                return (Hashtable)base.GetValue(ConditionActivity.WorkflowVariablesProperty);
            }
            set
            {
                base.SetValue(ConditionActivity.WorkflowVariablesProperty, value);
            }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get
            {
                return (SPWorkflowActivationProperties)base.GetValue(ConditionActivity.WorkflowPropertiesProperty);
            }
            set
            {
                base.SetValue(ConditionActivity.WorkflowPropertiesProperty, value);
            }
        }

        public WorkflowContext Context
        {
            get
            {
                return (WorkflowContext)base.GetValue(ConditionActivity.ContextProperty);
            }
            set
            {
                base.SetValue(ConditionActivity.ContextProperty, value);
            }
        }

        public string ConditionString
        {
            get
            {
                return (string)base.GetValue(ConditionActivity.ConditionStringProperty);
            }
            set
            {
                base.SetValue(ConditionActivity.ConditionStringProperty, value);
            }
        }

        /// <summary>
        /// Scans children in order. The first child still executing is asked to cancel, and a child
        /// already canceling or faulting is left to finish; either way the activity reports
        /// Canceling. With no such child it closes at once.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            bool closed = true;
            for (int step = 0; step < EnabledActivities.Count; step++)
            {
                Activity child = EnabledActivities[step];
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    closed = false;

                    executionContext.CancelActivity(child);
                    break;
                }
                else if ((child.ExecutionStatus == ActivityExecutionStatus.Canceling) || (child.ExecutionStatus == ActivityExecutionStatus.Faulting))
                {
                    closed = false;
                    break;
                }
            }
            if (!closed)
            {
                return ActivityExecutionStatus.Canceling;
            }
            return ActivityExecutionStatus.Closed;
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }

            bool closed = true;

            // With no enabled children, the activity closes immediately without evaluating the
            // condition.
            if (EnabledActivities.Count > 0)
            {
                if (validate())
                {
                    // Enabled children are expected to be BranchActivity instances. The activity
                    // subscribes to the branch's Closed event before starting it, so the listener
                    // can close this activity once the branch finishes.
                    BranchActivity yesActivity = this.EnabledActivities[0] as BranchActivity;
                    closed = false;

                    yesActivity.RegisterForStatusChange(Activity.ClosedEvent, this);

                    executionContext.ExecuteActivity(yesActivity);
                }
                else if (EnabledActivities.Count > 1)
                {
                    // Reached only when the condition is false and a second child exists. With a
                    // single child, a false result runs nothing and the activity closes.
                    BranchActivity noActivity = this.EnabledActivities[1] as BranchActivity;
                    closed = false;
                    noActivity.RegisterForStatusChange(Activity.ClosedEvent, this);

                    executionContext.ExecuteActivity(noActivity);
                }
            }

            if (!closed)
            {
                return ActivityExecutionStatus.Executing;
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Called when the started branch closes. The sender is the execution context, which closes
        /// this composite activity; any other sender type is rejected with an exception.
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
            ActivityExecutionContext branchContext = sender as ActivityExecutionContext;
            if (branchContext == null)
            {
                throw new ArgumentException("Error_SenderMustBeActivityExecutionContext", "sender");
            }
            branchContext.CloseActivity();
        }

        /// <summary>
        /// Builds the same parser types the loop page uses, but over live values: the current item,
        /// the runtime variable values and types, and the real activation properties. Only
        /// AdvancedContent is tested; the loop page's OnSave stores it for both basic and advanced
        /// categories.
        /// </summary>
        private bool validate()
        {
            try
            {
                ConditionHandler handler = new ConditionHandler();

                NodeParserCollection nodes = new NodeParserCollection(WorkflowProperties.Web);

                ColumnPickerItemFormater itemFormater = new ColumnPickerItemFormater("", new WorkflowKeyWords());
                FieldNodeParser fieldNode = new FieldNodeParser(WorkflowProperties.Item, itemFormater);
                nodes.Add(fieldNode);

                WorkflowVariableHandler variablesNode = new WorkflowVariableHandler();
                variablesNode.Variables = this.WorkflowVariables;
                variablesNode.VariablesType = this.WorkflowVariablesType;
                variablesNode.NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords());
                nodes.Add(variablesNode);

                SPWorkflowActivationPropertiesHandler propertiesNode = new SPWorkflowActivationPropertiesHandler(this.WorkflowProperties);
                propertiesNode.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());

                nodes.Add(propertiesNode);
                Condition condition = (Condition)SerializeUtil.Deserialize(typeof(Condition), ConditionString);
                return handler.Test(condition.AdvancedContent, nodes);
            }
            catch
            {
                // Any exception, such as null properties, an unreadable ConditionString or a parse
                // failure, yields false, so the second branch runs instead.
                return false;
            }
        }
        #endregion

    }
}
