// Stand-in for WF3 (System.Workflow.Activities): runs its enabled children one after another.
using System;
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    public class SequenceActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public SequenceActivity()
        {
        }

        public SequenceActivity(string name)
            : base(name)
        {
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return RunFrom(executionContext, 0) ? ActivityExecutionStatus.Executing : ActivityExecutionStatus.Closed;
        }

        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in EnabledActivities)
            {
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(child);
                    return ActivityExecutionStatus.Canceling;
                }
                if (child.ExecutionStatus == ActivityExecutionStatus.Canceling || child.ExecutionStatus == ActivityExecutionStatus.Faulting)
                {
                    return ActivityExecutionStatus.Canceling;
                }
            }
            return ActivityExecutionStatus.Closed;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            if (ExecutionStatus == ActivityExecutionStatus.Canceling)
            {
                context.CloseActivity();
                return;
            }
            int next = EnabledActivities.IndexOf(e.Activity) + 1;
            if (next <= 0 || !RunFrom(context, next))
            {
                context.CloseActivity();
            }
        }

        // Starts the child at the index; false when there is none left.
        private bool RunFrom(ActivityExecutionContext context, int index)
        {
            if (index >= EnabledActivities.Count)
            {
                return false;
            }
            Activity child = EnabledActivities[index];
            child.RegisterForStatusChange(Activity.ClosedEvent, this);
            context.ExecuteActivity(child);
            return true;
        }
    }

    public class SequentialWorkflowActivity : SequenceActivity
    {
        public SequentialWorkflowActivity()
        {
        }

        public SequentialWorkflowActivity(string name)
            : base(name)
        {
        }

        public ActivityCondition DynamicUpdateCondition { get; set; }
    }

    public class EventDrivenActivity : SequenceActivity
    {
        public EventDrivenActivity()
        {
        }

        public EventDrivenActivity(string name)
            : base(name)
        {
        }

        // The first child is the activity whose event starts the sequence.
        internal IEventActivity EventActivity
        {
            get { return EnabledActivities.Count > 0 ? EnabledActivities[0] as IEventActivity : null; }
        }
    }

    public sealed class CodeActivity : Activity
    {
        public CodeActivity()
        {
        }

        public CodeActivity(string name)
            : base(name)
        {
        }

        public event EventHandler ExecuteCode;

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            EventHandler handler = ExecuteCode;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return ActivityExecutionStatus.Closed;
        }
    }

    // An activity that waits for an item on a queue; an event-driven activity starts when it arrives.
    internal interface IEventActivity
    {
        /// <summary>
        /// This stub declares the interface internal, while WF3 declares IEventActivity public, so
        /// only this assembly and Microsoft.SharePoint, to which it opens its internals, can
        /// implement it or call these members.
        /// </summary>
        IComparable QueueName { get; }

        void Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler);

        void Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler);
    }
}
