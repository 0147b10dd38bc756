// Stand-in for WF3 (System.Workflow.ComponentModel): the base of every activity; the scheduler of its
// workflow instance runs Execute and Cancel and reports status changes to registered listeners.
using System;
using System.Collections.Generic;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    public class Activity : DependencyObject
    {
        /// <summary>
        /// Only the Closed event is declared in this stub, and the instance notifies listeners only
        /// when an activity closes, unlike WF3, which also declares Executing, Canceling, Faulting,
        /// Compensating and StatusChanged events.
        /// </summary>
        public static readonly DependencyProperty ClosedEvent = DependencyProperty.Register("Closed", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));

        private Dictionary<DependencyProperty, List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>> statusListeners =
            new Dictionary<DependencyProperty, List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>>();

        public Activity()
        {
            Enabled = true;
        }

        public Activity(string name)
            : this()
        {
            Name = name;
        }

        public string Name { get; set; }

        public string QualifiedName
        {
            // Always the plain Name in this stub; in WF3 an activity inside a compiled custom
            // activity gets a qualified name that starts with its container's name.
            get { return Name; }
        }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public CompositeActivity Parent { get; internal set; }

        public ActivityExecutionStatus ExecutionStatus { get; internal set; }

        public Guid WorkflowInstanceId
        {
            get
            {
                WorkflowInstance instance = RootActivity.Instance;
                return instance == null ? Guid.Empty : instance.InstanceId;
            }
        }

        // Set on the root activity when a workflow instance is created for it.
        internal WorkflowInstance Instance { get; set; }

        // For an activity cloned into a dynamic execution context: the activity it was cloned from.
        internal Activity Template { get; set; }

        internal Activity RootActivity
        {
            get
            {
                Activity current = this;
                while (current.Parent != null)
                {
                    current = current.Parent;
                }
                return current;
            }
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        protected internal virtual ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        public void RegisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            if (dependencyProp == null)
            {
                throw new ArgumentNullException("dependencyProp");
            }
            if (activityStatusChangeListener == null)
            {
                throw new ArgumentNullException("activityStatusChangeListener");
            }
            List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>> listeners;
            if (!statusListeners.TryGetValue(dependencyProp, out listeners))
            {
                listeners = new List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>();
                statusListeners[dependencyProp] = listeners;
            }
            listeners.Add(activityStatusChangeListener);
        }

        public void UnregisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>> listeners;
            if (statusListeners.TryGetValue(dependencyProp, out listeners))
            {
                listeners.Remove(activityStatusChangeListener);
            }
        }

        internal IActivityEventListener<ActivityExecutionStatusChangedEventArgs>[] GetStatusListeners(DependencyProperty dependencyProp)
        {
            List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>> listeners;
            return statusListeners.TryGetValue(dependencyProp, out listeners) ? listeners.ToArray() : new IActivityEventListener<ActivityExecutionStatusChangedEventArgs>[0];
        }

        // Searches this activity and its descendants.
        public Activity GetActivityByName(string activityQualifiedName)
        {
            if (Name == activityQualifiedName)
            {
                return this;
            }
            CompositeActivity composite = this as CompositeActivity;
            if (composite != null)
            {
                foreach (Activity child in composite.Activities)
                {
                    Activity found = child.GetActivityByName(activityQualifiedName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        // A fresh copy for a new execution context: same values, bindings and handlers, new state.
        internal virtual Activity CloneActivity()
        {
            Activity clone = (Activity)MemberwiseClone();
            clone.values = new Dictionary<DependencyProperty, object>(values);
            clone.binds = new Dictionary<DependencyProperty, ActivityBind>(binds);
            clone.statusListeners = new Dictionary<DependencyProperty, List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>>();
            clone.ExecutionStatus = ActivityExecutionStatus.Initialized;
            clone.Instance = null;
            clone.Parent = null;
            return clone;
        }

        // Makes a closed activity runnable again (a state re-entered, a sequence run twice).
        internal virtual void ResetStatus()
        {
            ExecutionStatus = ActivityExecutionStatus.Initialized;
            statusListeners.Clear();
        }
    }
}
