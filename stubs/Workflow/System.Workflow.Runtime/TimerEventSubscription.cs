// Stand-in for WF3 (System.Workflow.Runtime): timers kept on the root activity; when one expires the
// instance delivers its id to the queue of the same name.
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    [Serializable]
    public class TimerEventSubscription
    {
        public TimerEventSubscription(Guid timerId, Guid workflowInstanceId, DateTime expiresAt)
        {
            SubscriptionId = timerId;
            WorkflowInstanceId = workflowInstanceId;
            ExpiresAt = expiresAt;
        }

        public Guid SubscriptionId { get; private set; }

        public Guid WorkflowInstanceId { get; private set; }

        public DateTime ExpiresAt { get; private set; }

        public IComparable QueueName
        {
            get { return SubscriptionId; }
        }
    }

    /// <summary>
    /// Callers get only Add, Remove by id and Count. WF3's collection also offers Peek, Remove by
    /// subscription and enumeration.
    /// </summary>
    public class TimerEventSubscriptionCollection
    {
        public static readonly DependencyProperty TimerCollectionProperty = DependencyProperty.Register("TimerCollection", typeof(TimerEventSubscriptionCollection), typeof(TimerEventSubscriptionCollection));

        private readonly WorkflowInstance instance;
        private readonly List<TimerEventSubscription> items = new List<TimerEventSubscription>();

        internal TimerEventSubscriptionCollection(WorkflowInstance instance)
        {
            this.instance = instance;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(TimerEventSubscription item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            items.Add(item);
            instance.ArmTimer();
        }

        // A timer that already fired has left the collection, so removing it again does nothing.
        public void Remove(Guid timerSubscriptionId)
        {
            items.RemoveAll(item => item.SubscriptionId == timerSubscriptionId);
            instance.ArmTimer();
        }

        internal TimerEventSubscription Earliest()
        {
            TimerEventSubscription earliest = null;
            foreach (TimerEventSubscription item in items)
            {
                if (earliest == null || item.ExpiresAt.ToUniversalTime() < earliest.ExpiresAt.ToUniversalTime())
                {
                    earliest = item;
                }
            }
            return earliest;
        }

        internal List<TimerEventSubscription> TakeDue(DateTime utcNow)
        {
            List<TimerEventSubscription> due = items.FindAll(item => item.ExpiresAt.ToUniversalTime() <= utcNow);
            items.RemoveAll(item => due.Contains(item));
            return due;
        }
    }
}
