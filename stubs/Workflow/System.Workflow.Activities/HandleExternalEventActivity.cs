// Stand-in for WF3 (System.Workflow.Activities): waits for an event of a local service interface. The
// host raises the event by delivering its ExternalDataEventArgs to the queue named after the interface
// and event (EventQueueName); the activity takes the item, raises Invoked and closes.
using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace System.Workflow.Activities
{
    public class HandleExternalEventActivity : Activity, IEventActivity, IActivityEventListener<QueueEventArgs>
    {
        public HandleExternalEventActivity()
        {
        }

        public HandleExternalEventActivity(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Roles and ParameterBindings are absent here, though WF3's activity has both.
        /// </summary>
        public virtual Type InterfaceType { get; set; }

        public virtual string EventName { get; set; }

        public virtual CorrelationToken CorrelationToken { get; set; }

        public event EventHandler<ExternalDataEventArgs> Invoked;

        public IComparable QueueName
        {
            // The queue name never includes correlation values, so CorrelationToken has no effect.
            // WF3 adds the token's correlation values to the queue name of a correlated event.
            get { return new EventQueueName(InterfaceType, EventName); }
        }

        protected virtual void OnInvoked(EventArgs e)
        {
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            WorkflowQueue queue = EnsureQueue(executionContext);
            if (queue.Count > 0)
            {
                Deliver(queue.Dequeue());
                return ActivityExecutionStatus.Closed;
            }
            queue.RegisterForQueueItemAvailable(this, QualifiedName);
            return ActivityExecutionStatus.Executing;
        }

        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            WorkflowQueuingService service = executionContext.GetService<WorkflowQueuingService>();
            if (service.Exists(QueueName))
            {
                service.GetWorkflowQueue(QueueName).UnregisterForQueueItemAvailable(this);
            }
            return ActivityExecutionStatus.Closed;
        }

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            if (ExecutionStatus != ActivityExecutionStatus.Executing)
            {
                return;
            }
            WorkflowQueue queue = context.GetService<WorkflowQueuingService>().GetWorkflowQueue(QueueName);
            if (queue.Count == 0)
            {
                return;
            }
            queue.UnregisterForQueueItemAvailable(this);
            Deliver(queue.Dequeue());
            context.CloseActivity();
        }

        void IEventActivity.Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            WorkflowQueue queue = EnsureQueue(parentContext);
            queue.RegisterForQueueItemAvailable(parentEventHandler, QualifiedName);
            if (queue.Count > 0)
            {
                parentContext.Instance.Schedule(delegate
                {
                    parentEventHandler.OnEvent(parentContext.Instance.ContextFor(parentEventHandler), new QueueEventArgs(QueueName));
                });
            }
        }

        void IEventActivity.Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            WorkflowQueuingService service = parentContext.GetService<WorkflowQueuingService>();
            if (service.Exists(QueueName))
            {
                service.GetWorkflowQueue(QueueName).UnregisterForQueueItemAvailable(parentEventHandler);
            }
        }

        private WorkflowQueue EnsureQueue(ActivityExecutionContext context)
        {
            WorkflowQueuingService service = context.GetService<WorkflowQueuingService>();
            return service.Exists(QueueName) ? service.GetWorkflowQueue(QueueName) : service.CreateWorkflowQueue(QueueName, true);
        }

        private void Deliver(object item)
        {
            // The queued item is taken as the event arguments themselves. In WF3 the
            // ExternalDataExchangeService queues a method message that holds the sender and the
            // arguments, and the activity reads them from that message.
            ExternalDataEventArgs args = item as ExternalDataEventArgs ?? new ExternalDataEventArgs(WorkflowInstanceId);
            OnInvoked(args);
            EventHandler<ExternalDataEventArgs> handler = Invoked;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>
    /// Only InstanceId is kept. WF3's ExternalDataEventArgs also carries Identity, WaitForIdle,
    /// WorkHandler and WorkItem.
    /// </summary>
    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs()
        {
        }

        public ExternalDataEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; set; }
    }

    // Waits until TimeoutDuration has passed, through a timer of the workflow instance.
    public sealed class DelayActivity : Activity, IEventActivity, IActivityEventListener<QueueEventArgs>
    {
        public static readonly DependencyProperty TimeoutDurationProperty = DependencyProperty.Register("TimeoutDuration", typeof(TimeSpan), typeof(DelayActivity));
        private static readonly DependencyProperty TimerQueueProperty = DependencyProperty.Register("TimerQueue", typeof(Guid), typeof(DelayActivity));

        public DelayActivity()
        {
        }

        public DelayActivity(string name)
            : base(name)
        {
        }

        public TimeSpan TimeoutDuration
        {
            get { return (TimeSpan)GetValue(TimeoutDurationProperty); }
            set { SetValue(TimeoutDurationProperty, value); }
        }

        public IComparable QueueName
        {
            get { return (Guid)GetValue(TimerQueueProperty); }
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The timer starts at once from TimeoutDuration. WF3's DelayActivity first raises its
            // InitializeTimeoutDuration handler so the duration can be set at run time, and this
            // stub has no such handler.
            WorkflowQueue queue = StartTimer(executionContext);
            if (queue.Count > 0)
            {
                Finish(executionContext, queue);
                return ActivityExecutionStatus.Closed;
            }
            queue.RegisterForQueueItemAvailable(this, QualifiedName);
            return ActivityExecutionStatus.Executing;
        }

        protected internal override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            WorkflowQueuingService service = executionContext.GetService<WorkflowQueuingService>();
            if (service.Exists(QueueName))
            {
                Finish(executionContext, service.GetWorkflowQueue(QueueName));
            }
            return ActivityExecutionStatus.Closed;
        }

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            if (ExecutionStatus != ActivityExecutionStatus.Executing)
            {
                return;
            }
            Finish(context, context.GetService<WorkflowQueuingService>().GetWorkflowQueue(QueueName));
            context.CloseActivity();
        }

        void IEventActivity.Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            StartTimer(parentContext).RegisterForQueueItemAvailable(parentEventHandler, QualifiedName);
        }

        void IEventActivity.Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            WorkflowQueuingService service = parentContext.GetService<WorkflowQueuingService>();
            if (service.Exists(QueueName))
            {
                service.GetWorkflowQueue(QueueName).UnregisterForQueueItemAvailable(parentEventHandler);
            }
        }

        // A timer already started (subscribed by a state, then executed) is kept.
        private WorkflowQueue StartTimer(ActivityExecutionContext context)
        {
            WorkflowQueuingService service = context.GetService<WorkflowQueuingService>();
            Guid id = (Guid)GetValue(TimerQueueProperty);
            if (id != Guid.Empty && service.Exists(id))
            {
                return service.GetWorkflowQueue(id);
            }
            id = Guid.NewGuid();
            SetValue(TimerQueueProperty, id);
            WorkflowQueue queue = service.CreateWorkflowQueue(id, false);
            TimerEventSubscriptionCollection timers = (TimerEventSubscriptionCollection)RootActivity.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            timers.Add(new TimerEventSubscription(id, WorkflowInstanceId, DateTime.UtcNow + TimeoutDuration));
            return queue;
        }

        private void Finish(ActivityExecutionContext context, WorkflowQueue queue)
        {
            Guid id = (Guid)GetValue(TimerQueueProperty);
            queue.UnregisterForQueueItemAvailable(this);
            TimerEventSubscriptionCollection timers = (TimerEventSubscriptionCollection)RootActivity.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            timers.Remove(id);
            context.GetService<WorkflowQueuingService>().DeleteWorkflowQueue(id);
            SetValue(TimerQueueProperty, Guid.Empty);
        }
    }
}
