// Stand-in for WF3 (System.Workflow.Activities): a state machine. Entering a state subscribes the
// events of its event-driven children; the first event to arrive runs that event-driven sequence, and
// a SetStateActivity in it names the state entered next. Entering the completed state closes the workflow.
using System;
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    public class StateActivity : CompositeActivity
    {
        public StateActivity()
        {
        }

        public StateActivity(string name)
            : base(name)
        {
        }
    }

    /// <summary>
    /// Unlike the library class, this stub exposes no CurrentStateName or PreviousStateName; the
    /// current state is held only in a private field.
    /// </summary>
    public class StateMachineWorkflowActivity : StateActivity, IActivityEventListener<QueueEventArgs>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        private StateActivity currentState;
        private EventDrivenActivity runningEvent;

        public StateMachineWorkflowActivity()
        {
        }

        public StateMachineWorkflowActivity(string name)
            : base(name)
        {
        }

        public string InitialStateName { get; set; }

        public string CompletedStateName { get; set; }

        public ActivityCondition DynamicUpdateCondition { get; set; }

        internal string NextStateName { get; set; }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return EnterState(executionContext, InitialStateName) ? ActivityExecutionStatus.Executing : ActivityExecutionStatus.Closed;
        }

        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            if (runningEvent != null && runningEvent.ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                executionContext.CancelActivity(runningEvent);
                return ActivityExecutionStatus.Canceling;
            }
            Unsubscribe(executionContext);
            return ActivityExecutionStatus.Closed;
        }

        // False when the state entered is the completed state (or missing), so the machine closes.
        private bool EnterState(ActivityExecutionContext context, string stateName)
        {
            // Only direct children are searched here, so a state nested inside another state is
            // never found; the library class lets a state machine move to nested leaf states.
            StateActivity state = Activities[stateName] as StateActivity;
            if (state == null)
            {
                throw new InvalidOperationException("The state machine " + Name + " has no state " + stateName + ".");
            }
            currentState = state;
            NextStateName = null;
            if (state.Name == CompletedStateName)
            {
                return false;
            }
            // Entering a state here only subscribes the events of its event-driven children;
            // unlike the library class, no StateInitializationActivity runs on entry and no
            // StateFinalizationActivity runs on leaving.
            Subscribe(context);
            return true;
        }

        private void Subscribe(ActivityExecutionContext context)
        {
            foreach (Activity child in currentState.EnabledActivities)
            {
                EventDrivenActivity eventDriven = child as EventDrivenActivity;
                if (eventDriven != null && eventDriven.EventActivity != null)
                {
                    eventDriven.EventActivity.Subscribe(context, this);
                }
            }
        }

        private void Unsubscribe(ActivityExecutionContext context)
        {
            if (currentState == null)
            {
                return;
            }
            foreach (Activity child in currentState.EnabledActivities)
            {
                EventDrivenActivity eventDriven = child as EventDrivenActivity;
                if (eventDriven != null && eventDriven.EventActivity != null)
                {
                    eventDriven.EventActivity.Unsubscribe(context, this);
                }
            }
        }

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            if (runningEvent != null || currentState == null || ExecutionStatus != ActivityExecutionStatus.Executing)
            {
                return;
            }
            foreach (Activity child in currentState.EnabledActivities)
            {
                EventDrivenActivity eventDriven = child as EventDrivenActivity;
                if (eventDriven != null && eventDriven.EventActivity != null && eventDriven.EventActivity.QueueName.Equals(e.QueueName))
                {
                    Unsubscribe(context);
                    runningEvent = eventDriven;
                    eventDriven.RegisterForStatusChange(Activity.ClosedEvent, this);
                    context.ExecuteActivity(eventDriven);
                    return;
                }
            }
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            runningEvent = null;
            if (ExecutionStatus == ActivityExecutionStatus.Canceling)
            {
                context.CloseActivity();
                return;
            }
            bool waiting = NextStateName == null ? ReSubscribe(context) : EnterState(context, NextStateName);
            if (!waiting)
            {
                context.CloseActivity();
            }
        }

        private bool ReSubscribe(ActivityExecutionContext context)
        {
            Subscribe(context);
            return true;
        }
    }

    public sealed class SetStateActivity : Activity
    {
        public SetStateActivity()
        {
        }

        public SetStateActivity(string name)
            : base(name)
        {
        }

        public string TargetStateName { get; set; }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            Activity current = Parent;
            while (current != null && !(current is StateMachineWorkflowActivity))
            {
                current = current.Parent;
            }
            if (current == null)
            {
                throw new InvalidOperationException("SetStateActivity " + Name + " is not inside a state machine.");
            }
            ((StateMachineWorkflowActivity)current).NextStateName = TargetStateName;
            return ActivityExecutionStatus.Closed;
        }
    }
}
