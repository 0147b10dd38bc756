// Stand-in for SharePoint's workflow host: runs a workflow instance through the WF3 stand-in. Each
// instance gets its own WorkflowRuntime with the SharePoint services bound to it; the instance is
// started, the activation event (OnWorkflowActivated) is delivered with the activation properties, and
// the instance runs until it closes or waits for an event (a timer, an item change), which later
// delivers into its queue and runs it on. Completion and termination are written to the SPWorkflow.
// Item events (OnItemEvent, called by the item event code after an item is added, updated or deleted)
// start the associations set to start on create or change and wake the instances waiting on the item.
using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Microsoft.SharePoint.WorkflowActions;

namespace Microsoft.SharePoint.Workflow
{
    internal static partial class SPWorkflowHost
    {
        private static readonly Dictionary<Guid, WorkflowInstance> running = new Dictionary<Guid, WorkflowInstance>();
        private static readonly Dictionary<Guid, SPWorkflow> records = new Dictionary<Guid, SPWorkflow>();
        private static readonly HashSet<Guid> canceled = new HashSet<Guid>();
        private static readonly List<ItemSubscription> itemSubscriptions = new List<ItemSubscription>();

        internal static void Run(SPWorkflow workflow, Activity root, SPWorkflowActivationProperties properties)
        {
            WorkflowRuntime runtime = new WorkflowRuntime();
            runtime.AddService(new SPWorkflowServices(properties));
            runtime.WorkflowCompleted += delegate
            {
                Forget(workflow.InstanceId);
                workflow.SetState(SPWorkflowState.Completed, null);
            };
            runtime.WorkflowTerminated += delegate(object sender, WorkflowTerminatedEventArgs e)
            {
                bool wasCanceled;
                lock (running)
                {
                    wasCanceled = canceled.Remove(workflow.InstanceId);
                }
                Forget(workflow.InstanceId);
                workflow.SetState(wasCanceled ? SPWorkflowState.Cancelled : SPWorkflowState.Terminated, wasCanceled || e.Exception == null ? null : e.Exception.Message);
            };
            WorkflowInstance instance = runtime.CreateWorkflow(root, workflow.InstanceId);
            lock (running)
            {
                running[workflow.InstanceId] = instance;
                records[workflow.InstanceId] = workflow;
            }
            workflow.SetState(SPWorkflowState.Running, null);
            instance.Start();
            EventQueueName activation = new EventQueueName(typeof(ISharePointService), "OnWorkflowActivated");
            WorkflowQueuingService queues = (WorkflowQueuingService)instance.GetService(typeof(WorkflowQueuingService));
            if (!instance.IsCompleted && !instance.IsTerminated && queues.Exists(activation))
            {
                instance.EnqueueItem(activation, new SPActivationEventArgs(properties));
            }
        }

        // Delivers an event to the queue of a running instance; false when the instance or queue is gone.
        internal static bool Deliver(Guid instanceId, IComparable queueName, object item)
        {
            WorkflowInstance instance;
            lock (running)
            {
                if (!running.TryGetValue(instanceId, out instance))
                {
                    return false;
                }
            }
            WorkflowQueuingService queues = (WorkflowQueuingService)instance.GetService(typeof(WorkflowQueuingService));
            if (!queues.Exists(queueName))
            {
                return false;
            }
            instance.EnqueueItem(queueName, item);
            return true;
        }

        // Ends a running instance as canceled; false when it is not running in this process.
        internal static bool Cancel(Guid instanceId)
        {
            WorkflowInstance instance;
            lock (running)
            {
                if (!running.TryGetValue(instanceId, out instance))
                {
                    return false;
                }
                canceled.Add(instanceId);
            }
            instance.Terminate("Canceled");
            return true;
        }

        // The record of a workflow running in this process, or null.
        internal static SPWorkflow Find(Guid instanceId)
        {
            SPWorkflow workflow;
            lock (running)
            {
                return records.TryGetValue(instanceId, out workflow) ? workflow : null;
            }
        }

        private static void Forget(Guid instanceId)
        {
            lock (running)
            {
                running.Remove(instanceId);
                records.Remove(instanceId);
                itemSubscriptions.RemoveAll(subscription => subscription.InstanceId == instanceId);
            }
        }

        // IListItemService.InitializeForEvent: the instance waits for a change or deletion of the item.
        internal static void Subscribe(Guid instanceId, Guid correlationId, Guid listId, int itemId)
        {
            lock (running)
            {
                itemSubscriptions.Add(new ItemSubscription { InstanceId = instanceId, CorrelationId = correlationId, ListId = listId, ItemId = itemId });
            }
        }

        // Tells the waiting instances that an item changed ("OnItemChanged") or was deleted ("OnItemDeleted").
        internal static void ItemEvent(Guid listId, int itemId, string eventName)
        {
            List<ItemSubscription> matches;
            lock (running)
            {
                matches = itemSubscriptions.FindAll(subscription => subscription.ListId == listId && subscription.ItemId == itemId);
            }
            foreach (ItemSubscription subscription in matches)
            {
                List<CorrelationProperty> correlation = new List<CorrelationProperty>
                {
                    new CorrelationProperty("id", subscription.CorrelationId),
                    new CorrelationProperty("listId", listId),
                    new CorrelationProperty("itemId", itemId),
                };
                if (Deliver(subscription.InstanceId, new EventQueueName(typeof(IListItemService), eventName, correlation), new ExternalDataEventArgs(subscription.InstanceId)))
                {
                    lock (running)
                    {
                        itemSubscriptions.Remove(subscription);
                    }
                }
            }
        }

        private sealed class ItemSubscription
        {
            public Guid InstanceId;
            public Guid CorrelationId;
            public Guid ListId;
            public int ItemId;
        }

        [ThreadStatic]
        private static int runningHere;

        internal static void OnItemEvent(SPListItem item, string eventName)
        {
            if (item == null)
            {
                return;
            }
            switch (eventName)
            {
                case "ItemAdded":
                    AutoStart(item, false);
                    break;
                case "ItemUpdated":
                    ItemEvent(item.ParentList.ID, item.ID, "OnItemChanged");
                    AutoStart(item, true);
                    break;
                case "ItemDeleted":
                    ItemEvent(item.ParentList.ID, item.ID, "OnItemDeleted");
                    break;
            }
        }

        // Changes a workflow makes to items while it runs start no further workflows.
        private static void AutoStart(SPListItem item, bool onChange)
        {
            if (runningHere > 0)
            {
                return;
            }
            runningHere++;
            try
            {
                SPWorkflowManager manager = item.Web.Site.WorkflowManager;
                SPWorkflowCollection active = manager.GetItemActiveWorkflows(item);
                foreach (SPWorkflowAssociation association in item.ParentList.WorkflowAssociations)
                {
                    if (!association.Enabled || !(onChange ? association.AutoStartChange : association.AutoStartCreate))
                    {
                        continue;
                    }
                    bool started = false;
                    foreach (SPWorkflow workflow in active)
                    {
                        started |= workflow.AssociationId == association.Id;
                    }
                    if (!started)
                    {
                        manager.StartWorkflow(item, association, association.AssociationData, true);
                    }
                }
            }
            finally
            {
                runningHere--;
            }
        }
    }
}
