// Stand-in for WF3 (System.Workflow.Runtime): one running workflow. Its scheduler is a queue of work
// items run in order on the calling thread until the workflow closes or waits on a queue; delivering a
// queue item (an external event, a timer) runs it on again.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    /// <summary>
    /// Internal in this stub, with only Start, EnqueueItem and Terminate as entry points, unlike
    /// WF3's public WorkflowInstance, which can also be suspended, resumed, aborted and unloaded,
    /// and whose EnqueueItem also takes a pending-work object and a work item.
    /// </summary>
    internal sealed class WorkflowInstance
    {
        private readonly object sync = new object();
        private readonly Queue<Action> work = new Queue<Action>();
        private readonly Activity root;
        private readonly WorkflowQueuingService queuingService;
        private bool running;
        private Timer timer;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity rootActivity, Guid instanceId)
        {
            if (rootActivity == null)
            {
                throw new ArgumentNullException("rootActivity");
            }
            WorkflowRuntime = runtime;
            InstanceId = instanceId;
            root = rootActivity;
            root.Instance = this;
            queuingService = new WorkflowQueuingService(this);
            root.SetValue(TimerEventSubscriptionCollection.TimerCollectionProperty, new TimerEventSubscriptionCollection(this));
        }

        internal Guid InstanceId { get; private set; }

        internal WorkflowRuntime WorkflowRuntime { get; private set; }

        internal bool IsCompleted { get; private set; }

        internal bool IsTerminated { get; private set; }

        internal Exception TerminationException { get; private set; }

        internal void Start()
        {
            lock (sync)
            {
                ScheduleExecute(root);
                Run();
            }
        }

        // Delivers an item to a queue the workflow created, and runs the workflow until it waits again.
        internal void EnqueueItem(IComparable queueName, object item)
        {
            lock (sync)
            {
                if (IsCompleted || IsTerminated)
                {
                    throw new InvalidOperationException("Workflow " + InstanceId + " is not running.");
                }
                queuingService.GetWorkflowQueue(queueName).Enqueue(item);
                Run();
            }
        }

        internal void Terminate(string error)
        {
            lock (sync)
            {
                Fail(new WorkflowTerminatedException(error));
            }
        }

        internal object GetService(Type serviceType)
        {
            if (serviceType == typeof(WorkflowQueuingService))
            {
                return queuingService;
            }
            return WorkflowRuntime.GetService(serviceType);
        }

        internal void Schedule(Action item)
        {
            work.Enqueue(item);
        }

        internal void ScheduleExecute(Activity activity)
        {
            // A closed activity is reset and run again in this stub, unlike WF3, which executes
            // only an Initialized activity, so a repeat there needs a new execution context.
            if (activity.ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                activity.ResetStatus();
            }
            if (activity.ExecutionStatus != ActivityExecutionStatus.Initialized)
            {
                throw new InvalidOperationException("Activity " + activity.Name + " is already " + activity.ExecutionStatus + ".");
            }
            activity.ExecutionStatus = ActivityExecutionStatus.Executing;
            Schedule(delegate
            {
                if (activity.ExecutionStatus != ActivityExecutionStatus.Executing)
                {
                    return;
                }
                ActivityExecutionStatus status = activity.Execute(new ActivityExecutionContext(this, activity));
                Settle(activity, status);
            });
        }

        internal void ScheduleCancel(Activity activity)
        {
            if (activity.ExecutionStatus != ActivityExecutionStatus.Executing)
            {
                return;
            }
            activity.ExecutionStatus = ActivityExecutionStatus.Canceling;
            Schedule(delegate
            {
                if (activity.ExecutionStatus != ActivityExecutionStatus.Canceling)
                {
                    return;
                }
                ActivityExecutionStatus status = activity.Cancel(new ActivityExecutionContext(this, activity));
                Settle(activity, status);
            });
        }

        private void Settle(Activity activity, ActivityExecutionStatus status)
        {
            if (activity.ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                return;
            }
            if (status == ActivityExecutionStatus.Closed)
            {
                CloseActivity(activity);
            }
            else if (status != ActivityExecutionStatus.Executing || activity.ExecutionStatus != ActivityExecutionStatus.Canceling)
            {
                activity.ExecutionStatus = status;
            }
        }

        internal void CloseActivity(Activity activity)
        {
            if (activity.ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                return;
            }
            activity.ExecutionStatus = ActivityExecutionStatus.Closed;
            foreach (IActivityEventListener<ActivityExecutionStatusChangedEventArgs> listener in activity.GetStatusListeners(Activity.ClosedEvent))
            {
                IActivityEventListener<ActivityExecutionStatusChangedEventArgs> target = listener;
                Activity listenerActivity = (target as Activity) ?? activity;
                Schedule(delegate
                {
                    target.OnEvent(new ActivityExecutionContext(this, listenerActivity), new ActivityExecutionStatusChangedEventArgs(ActivityExecutionStatus.Closed, activity));
                });
            }
            if (activity == root)
            {
                Schedule(Complete);
            }
        }

        internal ActivityExecutionContext ContextFor(object listener)
        {
            return new ActivityExecutionContext(this, (listener as Activity) ?? root);
        }

        private void Run()
        {
            if (running)
            {
                return;
            }
            running = true;
            try
            {
                while (work.Count > 0)
                {
                    Action item = work.Dequeue();
                    try
                    {
                        item();
                    }
                    catch (Exception exception)
                    {
                        // Any exception from a work item terminates the whole instance in this
                        // stub, unlike WF3, which first moves the activity to Faulting so that
                        // enclosing fault handlers can catch the exception.
                        Fail(exception);
                    }
                }
            }
            finally
            {
                running = false;
            }
        }

        private void Complete()
        {
            if (IsCompleted || IsTerminated)
            {
                return;
            }
            IsCompleted = true;
            StopTimer();
            WorkflowRuntime.OnCompleted(this);
        }

        private void Fail(Exception exception)
        {
            if (IsCompleted || IsTerminated)
            {
                return;
            }
            if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            IsTerminated = true;
            TerminationException = exception;
            work.Clear();
            StopTimer();
            root.ExecutionStatus = ActivityExecutionStatus.Closed;
            WorkflowRuntime.OnTerminated(this, exception);
        }

        // Arms one timer for the earliest pending subscription of the root's timer collection.
        internal void ArmTimer()
        {
            TimerEventSubscriptionCollection subscriptions = (TimerEventSubscriptionCollection)root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            TimerEventSubscription next = subscriptions.Earliest();
            if (next == null || IsCompleted || IsTerminated)
            {
                StopTimer();
                return;
            }
            double wait = (next.ExpiresAt.ToUniversalTime() - DateTime.UtcNow).TotalMilliseconds;
            long due = wait <= 0 ? 0 : (long)Math.Min(wait, int.MaxValue);
            if (timer == null)
            {
                // A thread-pool timer owned by the instance fires the callback here, unlike WF3,
                // which passes timers to the runtime's scheduler service.
                timer = new Timer(OnTimer, null, due, Timeout.Infinite);
            }
            else
            {
                timer.Change(due, Timeout.Infinite);
            }
        }

        private void OnTimer(object state)
        {
            lock (sync)
            {
                if (IsCompleted || IsTerminated)
                {
                    return;
                }
                TimerEventSubscriptionCollection subscriptions = (TimerEventSubscriptionCollection)root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
                foreach (TimerEventSubscription due in subscriptions.TakeDue(DateTime.UtcNow))
                {
                    if (queuingService.Exists(due.QueueName))
                    {
                        queuingService.GetWorkflowQueue(due.QueueName).Enqueue(due.SubscriptionId);
                    }
                }
                Run();
                ArmTimer();
            }
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }
}
