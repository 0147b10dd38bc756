// Stand-in for WF3 (System.Workflow.Runtime), not used by the product itself: creates workflow instances and
// holds the services their activities ask for (the SharePoint stand-in adds its task, e-mail and item services here).
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    internal sealed class WorkflowRuntime
    {
        private readonly List<object> services = new List<object>();

        internal event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;

        internal event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        internal void AddService(object service)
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

        /// <summary>
        /// Returns the first registered service of the type in this stub, whereas WF3's GetService
        /// throws InvalidOperationException when more than one service matches.
        /// </summary>
        internal object GetService(Type serviceType)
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
    }

    internal class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            WorkflowInstance = instance;
        }

        internal WorkflowInstance WorkflowInstance { get; private set; }
    }

    internal sealed class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
    }

    internal sealed class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception)
            : base(instance)
        {
            Exception = exception;
        }

        internal Exception Exception { get; private set; }
    }
}
