/*
 * A composite workflow activity that runs its first enabled child repeatedly while a stored
 * condition holds, optionally up to a maximum count. Execute starts the first iteration. Each
 * iteration runs a fresh copy of the child in its own execution context and subscribes this
 * activity to the copy's Closed event. OnEvent then completes that context and either starts the
 * next iteration or closes the loop. The condition is evaluated against the workflow's list item,
 * the workflow variables and the activation properties.
 */
using System;
using System.Workflow.ComponentModel;
using Activity = System.Workflow.ComponentModel.Activity;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Diagnostics;
using System.Collections;  
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class LoopActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        #region Constructor

        public LoopActivity()
        {
        }

        public LoopActivity(string name)
            : base(name)
        {
        }
        #endregion

        #region Designer-Properties
        /// <summary>
        /// When true, validate caps the number of iterations at MaxLoopCount; when false there is
        /// no cap.
        /// </summary>
        public bool EnableMaxLoopCount
        {
            get
            {
                return (bool)this.GetValue(EnableMaxLoopCountProperty);
            }
            set
            {
                this.SetValue(EnableMaxLoopCountProperty, value);
            }
        }

        /// <summary>
        /// Counts the iterations started so far. It is private but kept as a dependency property,
        /// so the value stays with the activity's state between iterations.
        /// </summary>
        private int CurrentLoopCount
        {
            get
            {
                return (int)this.GetValue(CurrentLoopCountProperty);
            }
            set
            {
                this.SetValue(CurrentLoopCountProperty, value);
            }
        }

        public int MaxLoopCount
        {
            get
            {
                return (int)this.GetValue(MaxLoopCountProperty);
            }
            set
            {
                this.SetValue(MaxLoopCountProperty, value);
            }
        }

        /// <summary>
        /// Both tables are handed to the variable handler in validate, so the condition can refer
        /// to workflow variables and their types.
        /// </summary>
        public Hashtable WorkflowVariablesType
        {
            get
            {
                return (Hashtable)this.GetValue(WorkflowVariablesTypeProperty);
            }
            set
            {
                this.SetValue(WorkflowVariablesTypeProperty, value);
            }
        }

        public Hashtable WorkflowVariables
        {
            get
            {
                return (Hashtable)this.GetValue(WorkflowVariablesProperty);
            }
            set
            {
                this.SetValue(WorkflowVariablesProperty, value);
            }
        }

        /// <summary>
        /// Supplies the web for the parser collection and the item whose fields the condition can
        /// read.
        /// </summary>
        public SPWorkflowActivationProperties WorkflowProperties
        {
            get
            {
                return (SPWorkflowActivationProperties)this.GetValue(WorkflowPropertiesProperty);
            }
            set
            {
                this.SetValue(WorkflowPropertiesProperty, value);
            }
        }

        public WorkflowContext Context
        {
            get
            {
                return (WorkflowContext)this.GetValue(ContextProperty);
            }
            set
            {
                this.SetValue(ContextProperty, value);
            }
        }

        /// <summary>
        /// A serialized Condition object. validate deserializes it on every iteration, and a string
        /// that fails to deserialize ends the loop.
        /// </summary>
        public string ConditionString
        {
            get
            {
                return (string)this.GetValue(ConditionStringProperty);
            }
            set
            {
                this.SetValue(ConditionStringProperty, value);
            }
        }

        public static DependencyProperty ConditionStringProperty = DependencyProperty.Register("ConditionString", typeof(string), typeof(LoopActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(LoopActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(LoopActivity));
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(LoopActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(LoopActivity));
        public static DependencyProperty MaxLoopCountProperty = DependencyProperty.Register("MaxLoopCount", typeof(int), typeof(LoopActivity));
        private static DependencyProperty CurrentLoopCountProperty = DependencyProperty.Register("CurrentLoopCount", typeof(int), typeof(LoopActivity));
        public static DependencyProperty EnableMaxLoopCountProperty = DependencyProperty.Register("EnableMaxLoopCount", typeof(bool), typeof(LoopActivity));

        #endregion

        #region Activity Implementation
        /// <summary>
        /// Cancels only a running child and returns Canceling. The loop closes later, when the
        /// child's Closed event reaches OnEvent and TryNextIteration refuses a new round. With no
        /// child or no live child context it closes at once.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
                throw new ArgumentNullException("executionContext");

            if (this.EnabledActivities.Count == 0)
                return ActivityExecutionStatus.Closed;
            Activity child = this.EnabledActivities[0];
            ActivityExecutionContext childContext = executionContext.ExecutionContextManager.GetExecutionContext(child);
            if (childContext == null)
                return ActivityExecutionStatus.Closed;
            if (childContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
                childContext.CancelActivity(childContext.Activity);
            return ActivityExecutionStatus.Canceling;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            if (sender == null)
                throw new ArgumentNullException("sender");
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            if (context == null)
                throw new ArgumentException("Error_SenderMustBeActivityExecutionContext", "sender");
            // Unsubscribes first so the finished copy raises no further callbacks. It then
            // completes that copy's context, removing it before the next copy is created.
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, (IActivityEventListener<ActivityExecutionStatusChangedEventArgs>)this);
            ActivityExecutionContextManager contextManager = context.ExecutionContextManager;
            contextManager.CompleteExecutionContext(contextManager.GetExecutionContext(e.Activity));
            // If no further iteration starts, whether because of cancel, fault, the cap or a false
            // condition, the loop closes here.
            if (TryNextIteration(context))
                return;
            context.CloseActivity();
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null)
                throw new ArgumentNullException("executionContext");
            // Executing means a child copy was scheduled, and the loop stays open until OnEvent
            // closes it. Closed means the check failed before the first round, so the child never
            // runs.
            if (TryNextIteration(executionContext))
                return ActivityExecutionStatus.Executing;
            else
                return ActivityExecutionStatus.Closed;
        }

        #endregion

        #region Implementation Details

        private bool validate()
        {
            // The counter is checked and raised before the condition is tested. With MaxLoopCount
            // 3 the counts go 0→1, 1→2 and 2→3, and the fourth call sees 3 >= 3 and stops, so at
            // most three iterations run. A round whose condition then fails still raises the
            // count.
            if (this.EnableMaxLoopCount)
            {
                if (this.CurrentLoopCount >= this.MaxLoopCount)
                {
                    return false;
                }
                else
                {
                    this.CurrentLoopCount++;
                }
            }

            try
            {
                // The parser collection resolves names in the condition from three sources: the
                // fields of the workflow's item, the workflow variables and the activation
                // properties.
                ConditionHandler conditionHandler = new ConditionHandler();
                NodeParserCollection nodeParserCollection = new NodeParserCollection(this.WorkflowProperties.Web);
                
                ColumnPickerItemFormater formater = new ColumnPickerItemFormater("", new WorkflowKeyWords());
                FieldNodeParser fieldParser = new FieldNodeParser(this.WorkflowProperties.Item, formater);
                nodeParserCollection.Add(fieldParser);

                ElriFen.Workflow.Common.WorkflowVariableHandler workflowVariablesParser = new ElriFen.Workflow.Common.WorkflowVariableHandler()
                {
                    Variables = this.WorkflowVariables,
                    VariablesType = this.WorkflowVariablesType,
                    NodeFormater = new VariablesPickerItemFormater("", new WorkflowKeyWords())
                };
                nodeParserCollection.Add(workflowVariablesParser);

                SPWorkflowActivationPropertiesHandler spWfProperties = new SPWorkflowActivationPropertiesHandler(this.WorkflowProperties);
                spWfProperties.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());
                nodeParserCollection.Add(spWfProperties);

                Condition condition = (Condition)SerializeUtil.Deserialize(typeof(Condition), this.ConditionString);
                // Any exception while building the parsers, deserializing or testing ends the loop
                // as if the condition were false.
                return conditionHandler.Test(condition.AdvancedContent, nodeParserCollection);
            }
            catch
            {
                return false;
            }
        }

        private bool TryNextIteration(ActivityExecutionContext context)
        {
            // No new round starts while the loop itself is canceling or faulting, so cancellation
            // and faults end the loop once the running child closes.
            if (this.ExecutionStatus == ActivityExecutionStatus.Canceling || this.ExecutionStatus == ActivityExecutionStatus.Faulting || !validate())
                return false;
            // With no enabled child nothing is scheduled, so this returns false and the activity
            // closes.
            if (this.EnabledActivities.Count > 0)
            {
                // A new execution context per round gives each iteration a fresh copy of the
                // child, so state from the previous round is not carried over.
                ActivityExecutionContext iterationContext = context.ExecutionContextManager.CreateExecutionContext(this.EnabledActivities[0]);
                // Subscribing before executing makes sure the copy's close reaches OnEvent.
                iterationContext.Activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                iterationContext.ExecuteActivity(iterationContext.Activity);
                return true;
            }
            return false;
        }

        #endregion

        #region Public Properties

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Activity DynamicActivity
        {
            get
            {
                if (this.EnabledActivities.Count > 0)
                {
                    // Returns the copy running in the current iteration's context, or null when
                    // there is no child or no iteration is active.
                    Activity[] dynamicActivities = this.GetDynamicActivities(this.EnabledActivities[0]);
                    if (dynamicActivities.Length > 0)
                        return dynamicActivities[0];
                }
                return null;
            }
        }

        #endregion
    }
}
