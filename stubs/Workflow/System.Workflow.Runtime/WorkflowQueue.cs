// Stand-in for WF3 (System.Workflow.Runtime): named queues through which events reach waiting activities.
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public class WorkflowQueuingService
    {
        private readonly WorkflowInstance instance;
        private readonly List<WorkflowQueue> queues = new List<WorkflowQueue>();

        internal WorkflowQueuingService(WorkflowInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The transactional argument is ignored in this stub, whereas WF3 creates a transactional
        /// queue when it is true.
        /// </summary>
        public WorkflowQueue CreateWorkflowQueue(IComparable queueName, bool transactional)
        {
            if (queueName == null)
            {
                throw new ArgumentNullException("queueName");
            }
            if (Exists(queueName))
            {
                throw new InvalidOperationException("Workflow queue " + queueName + " already exists.");
            }
            WorkflowQueue queue = new WorkflowQueue(instance, queueName);
            queues.Add(queue);
            return queue;
        }

        public WorkflowQueue GetWorkflowQueue(IComparable queueName)
        {
            WorkflowQueue queue = Find(queueName);
            if (queue == null)
            {
                throw new InvalidOperationException("Workflow queue " + queueName + " does not exist.");
            }
            return queue;
        }

        public bool Exists(IComparable queueName)
        {
            return Find(queueName) != null;
        }

        public void DeleteWorkflowQueue(IComparable queueName)
        {
            queues.Remove(GetWorkflowQueue(queueName));
        }

        private WorkflowQueue Find(IComparable queueName)
        {
            foreach (WorkflowQueue queue in queues)
            {
                if (queue.QueueName.Equals(queueName))
                {
                    return queue;
                }
            }
            return null;
        }
    }

    public class WorkflowQueue
    {
        private readonly WorkflowInstance instance;
        private readonly Queue<object> items = new Queue<object>();
        private readonly List<IActivityEventListener<QueueEventArgs>> listeners = new List<IActivityEventListener<QueueEventArgs>>();

        internal WorkflowQueue(WorkflowInstance instance, IComparable queueName)
        {
            this.instance = instance;
            QueueName = queueName;
        }

        public IComparable QueueName { get; private set; }

        public int Count
        {
            get { return items.Count; }
        }

        public object Dequeue()
        {
            if (items.Count == 0)
            {
                throw new InvalidOperationException("Workflow queue " + QueueName + " is empty.");
            }
            return items.Dequeue();
        }

        public void RegisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener)
        {
            RegisterForQueueItemAvailable(eventListener, null);
        }

        /// <summary>
        /// subscriberQualifiedName is ignored in this stub, whereas WF3 keeps it with the
        /// subscription.
        /// </summary>
        public void RegisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener, string subscriberQualifiedName)
        {
            if (eventListener == null)
            {
                throw new ArgumentNullException("eventListener");
            }
            listeners.Add(eventListener);
        }

        public void UnregisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener)
        {
            listeners.Remove(eventListener);
        }

        // Each listener registered when the item arrives is told once, in the scheduler's order.
        internal void Enqueue(object item)
        {
            items.Enqueue(item);
            foreach (IActivityEventListener<QueueEventArgs> listener in listeners.ToArray())
            {
                IActivityEventListener<QueueEventArgs> target = listener;
                instance.Schedule(delegate
                {
                    if (listeners.Contains(target))
                    {
                        target.OnEvent(instance.ContextFor(target), new QueueEventArgs(QueueName));
                    }
                });
            }
        }
    }

    public class CorrelationToken
    {
        public CorrelationToken()
        {
        }

        public CorrelationToken(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string OwnerActivityName { get; set; }
    }

    [Serializable]
    public sealed class CorrelationProperty
    {
        public CorrelationProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
