// Stand-in for WF3 (System.Workflow.Activities): queue names for events of local services, and the
// subscriptions an activity registers for them.
using System;
using System.Collections.Generic;
using System.Text;

namespace System.Workflow.Activities
{
    [Serializable]
    public sealed class EventQueueName : IComparable
    {
        private readonly CorrelationPropertyList correlationValues;

        public EventQueueName(Type interfaceType, string operation)
            : this(interfaceType, operation, null)
        {
        }

        public EventQueueName(Type interfaceType, string operation, ICollection<System.Workflow.Runtime.CorrelationProperty> propertyValues)
        {
            InterfaceType = interfaceType;
            MethodName = operation;
            correlationValues = new CorrelationPropertyList(propertyValues);
        }

        public Type InterfaceType { get; private set; }

        public string MethodName { get; private set; }

        public int CompareTo(object toCompare)
        {
            EventQueueName other = toCompare as EventQueueName;
            return other == null ? 1 : string.CompareOrdinal(ToString(), other.ToString());
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append(InterfaceType == null ? "" : InterfaceType.FullName).Append('.').Append(MethodName);
            foreach (System.Workflow.Runtime.CorrelationProperty property in correlationValues)
            {
                text.Append('/').Append(property.Name).Append('=').Append(property.Value);
            }
            return text.ToString();
        }

        [Serializable]
        private sealed class CorrelationPropertyList : List<System.Workflow.Runtime.CorrelationProperty>
        {
            public CorrelationPropertyList(ICollection<System.Workflow.Runtime.CorrelationProperty> values)
            {
                if (values != null)
                {
                    AddRange(values);
                }
            }
        }
    }

    [Serializable]
    public class MessageEventSubscription
    {
        public MessageEventSubscription(IComparable queueName, Guid instanceId)
        {
            QueueName = queueName;
            WorkflowInstanceId = instanceId;
            SubscriptionId = Guid.NewGuid();
            CorrelationProperties = new List<System.Workflow.Runtime.CorrelationProperty>();
        }

        internal IComparable QueueName { get; private set; }

        internal Guid WorkflowInstanceId { get; private set; }

        public Guid SubscriptionId { get; private set; }

        public Type InterfaceType { get; set; }

        public string MethodName { get; set; }

        public IList<System.Workflow.Runtime.CorrelationProperty> CorrelationProperties { get; private set; }
    }

    // A host service that records which workflow waits for which event.
    public abstract class WorkflowSubscriptionService
    {
        public abstract void CreateSubscription(MessageEventSubscription subscription);

        public abstract void DeleteSubscription(Guid subscriptionId);
    }
}
