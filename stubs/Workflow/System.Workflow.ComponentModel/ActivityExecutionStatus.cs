// Stand-in for WF3 (System.Workflow.ComponentModel): execution states and status-change notification.
using System;

namespace System.Workflow.ComponentModel
{
    public enum ActivityExecutionStatus
    {
        Initialized = 0,
        Executing = 1,
        Canceling = 2,
        Closed = 3,
        Compensating = 4,
        Faulting = 5,
    }

    public interface IActivityEventListener<T> where T : EventArgs
    {
        void OnEvent(object sender, T e);
    }

    public sealed class ActivityExecutionStatusChangedEventArgs : EventArgs
    {
        internal ActivityExecutionStatusChangedEventArgs(ActivityExecutionStatus executionStatus, Activity activity)
        {
            ExecutionStatus = executionStatus;
            Activity = activity;
        }

        public ActivityExecutionStatus ExecutionStatus { get; private set; }

        public Activity Activity { get; private set; }
    }

    public sealed class QueueEventArgs : EventArgs
    {
        internal QueueEventArgs(IComparable queueName)
        {
            QueueName = queueName;
        }

        public IComparable QueueName { get; private set; }
    }

    /// <summary>
    /// Declares no Evaluate method in this stub, unlike WF3, whose ActivityCondition has an
    /// abstract Evaluate(Activity, IServiceProvider).
    /// </summary>
    public abstract class ActivityCondition : DependencyObject
    {
    }

    // Thrown by an activity to end its workflow; the instance is terminated with the message.
    [Serializable]
    public class WorkflowTerminatedException : Exception
    {
        public WorkflowTerminatedException()
            : base("The workflow was terminated.")
        {
        }

        public WorkflowTerminatedException(string message)
            : base(message)
        {
        }

        public WorkflowTerminatedException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}
