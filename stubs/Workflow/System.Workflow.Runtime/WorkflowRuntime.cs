// Stand-in for WF3 (System.Workflow.Runtime): creates workflow instances and holds the services their
// activities ask for (the SharePoint stand-in adds its task, e-mail and item services here).
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public class WorkflowRuntime : IDisposable
    {
        private readonly List<object> services = new List<object>();

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;

        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public void AddService(object service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            lock (services)
            {
                services.Add(service);
            }
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public object GetService(Type serviceType)
        {
            lock (services)
            {
                foreach (object service in services)
                {
                    if (serviceType.IsInstanceOfType(service))
                    {
                        return service;
                    }
                }
            }
            return null;
        }

        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            if (workflowType == null)
            {
                throw new ArgumentNullException("workflowType");
            }
            return CreateWorkflow((Activity)Activator.CreateInstance(workflowType));
        }

        internal WorkflowInstance CreateWorkflow(Activity rootActivity)
        {
            return new WorkflowInstance(this, rootActivity, Guid.NewGuid());
        }

        internal WorkflowInstance CreateWorkflow(Activity rootActivity, Guid instanceId)
        {
            return new WorkflowInstance(this, rootActivity, instanceId);
        }

        internal void OnCompleted(WorkflowInstance instance)
        {
            EventHandler<WorkflowCompletedEventArgs> handler = WorkflowCompleted;
            if (handler != null)
            {
                handler(this, new WorkflowCompletedEventArgs(instance));
            }
        }

        internal void OnTerminated(WorkflowInstance instance, Exception exception)
        {
            EventHandler<WorkflowTerminatedEventArgs> handler = WorkflowTerminated;
            if (handler != null)
            {
                handler(this, new WorkflowTerminatedEventArgs(instance, exception));
            }
        }

        public void Dispose()
        {
        }
    }

    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            WorkflowInstance = instance;
        }

        public WorkflowInstance WorkflowInstance { get; private set; }
    }

    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception)
            : base(instance)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
