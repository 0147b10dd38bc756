// Stand-in for WF3 (System.Workflow.ComponentModel): what an activity uses to run children, close
// itself and reach the services of its workflow instance.
using System;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    public sealed class ActivityExecutionContext : IServiceProvider, IDisposable
    {
        private readonly WorkflowInstance instance;

        internal ActivityExecutionContext(WorkflowInstance instance, Activity activity)
        {
            this.instance = instance;
            Activity = activity;
        }

        public Activity Activity { get; private set; }

        internal WorkflowInstance Instance
        {
            get { return instance; }
        }

        public ActivityExecutionContextManager ExecutionContextManager
        {
            get { return new ActivityExecutionContextManager(this); }
        }

        public void ExecuteActivity(Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            instance.ScheduleExecute(activity);
        }

        public void CancelActivity(Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            instance.ScheduleCancel(activity);
        }

        /// <summary>
        /// Closes at once without looking at child activities, unlike WF3, which refuses to close a
        /// composite while any of its children is still executing.
        /// </summary>
        public void CloseActivity()
        {
            instance.CloseActivity(Activity);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public object GetService(Type serviceType)
        {
            return instance.GetService(serviceType);
        }

        public void Dispose()
        {
        }
    }

    // Runs copies of a child activity, each in its own context (loops run one copy per pass).
    public sealed class ActivityExecutionContextManager
    {
        private readonly ActivityExecutionContext owner;

        internal ActivityExecutionContextManager(ActivityExecutionContext owner)
        {
            this.owner = owner;
        }

        private CompositeActivity Composite
        {
            get
            {
                CompositeActivity composite = owner.Activity as CompositeActivity;
                if (composite == null)
                {
                    throw new InvalidOperationException("Only a composite activity has child execution contexts.");
                }
                return composite;
            }
        }

        public ActivityExecutionContext CreateExecutionContext(Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            CompositeActivity composite = Composite;
            Activity copy = activity.CloneActivity();
            copy.Parent = composite;
            copy.Template = activity;
            composite.dynamicActivities.Add(copy);
            return new ActivityExecutionContext(owner.Instance, copy);
        }

        public ActivityExecutionContext GetExecutionContext(Activity activity)
        {
            foreach (Activity copy in Composite.dynamicActivities)
            {
                if (copy == activity || copy.Template == activity)
                {
                    return new ActivityExecutionContext(owner.Instance, copy);
                }
            }
            return null;
        }

        public void CompleteExecutionContext(ActivityExecutionContext childContext)
        {
            if (childContext == null)
            {
                throw new ArgumentNullException("childContext");
            }
            Composite.dynamicActivities.Remove(childContext.Activity);
        }
    }
}
