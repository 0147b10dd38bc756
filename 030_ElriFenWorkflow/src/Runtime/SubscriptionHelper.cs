/*
 * Creates and removes the two kinds of event subscriptions an activity can wait on. Timer
 * subscriptions are kept in the collection stored on the root activity under
 * TimerCollectionProperty, each with a workflow queue named by its subscription ID. External event
 * subscriptions get a queue named from the interface, event and correlation values, and are
 * registered with WorkflowSubscriptionService when the runtime provides one. Each Create method
 * hands back the queue through an out parameter and returns the ID that the matching Delete method
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Activity = System.Workflow.ComponentModel.Activity;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Diagnostics;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities.Common;
using System.Workflow.ComponentModel.Compiler;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.Workflow.Runtime
{
    internal class SubscriptionHelper
    {
        /// <summary>
        /// Undoes CreateTimerEventSubscription: takes one pending item off the queue, drops the
        /// subscription from the root's timer collection, then unregisters the listener and deletes
        /// the queue. Null arguments or an empty ID throw before anything changes.
        /// </summary>
        public static void DeleteTimerEventSubscription(
            ActivityExecutionContext context,
            IActivityEventListener<QueueEventArgs> activityEventListener, Guid subscriptionID)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (activityEventListener == null)
            {
                throw new ArgumentNullException("activityEventListener");
            }
            if (subscriptionID.CompareTo(Guid.Empty) == 0)
            {
                throw new ArgumentException("subscriptionID");
            }
            WorkflowQueuingService service = context.GetService<WorkflowQueuingService>();
            WorkflowQueue workflowQueue = null;
            // A failed lookup, such as for a queue already deleted, leaves workflowQueue null; the
            // subscription is still removed from the timer collection below.
            try
            {
                workflowQueue = service.GetWorkflowQueue(subscriptionID);
            }
            catch { }
            // Only one item is taken off the queue, even when more are waiting.
            if (workflowQueue != null && workflowQueue.Count != 0)
            {
                workflowQueue.Dequeue();
            }
            TimerEventSubscriptionCollection timerEventSubscriptions = (TimerEventSubscriptionCollection)SubscriptionHelper.GetRootActivity(context.Activity).GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty); 
            timerEventSubscriptions.Remove(subscriptionID);
            if (workflowQueue != null)
            {
                workflowQueue.UnregisterForQueueItemAvailable(activityEventListener);
                service.DeleteWorkflowQueue(subscriptionID);
            }            
        }

        /// <summary>
        /// One new GUID is both the queue name and the subscription ID, so
        /// DeleteTimerEventSubscription can find the queue from the ID alone. The queue is created
        /// non-transactional, and the subscription records the instance and the expiry time.
        /// </summary>
        public static Guid CreateTimerEventSubscription(
            ActivityExecutionContext context,
            Guid workflowInstanceID,
            DateTime expiresAt,
            out WorkflowQueue queue)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (workflowInstanceID.CompareTo(Guid.Empty) == 0)
            {
                throw new ArgumentException("workflowInstanceID");
            }
            WorkflowQueuingService service = context.GetService<WorkflowQueuingService>();            
            Guid id = Guid.NewGuid();
            TimerEventSubscription item = new TimerEventSubscription(id,workflowInstanceID, expiresAt);
            queue = service.CreateWorkflowQueue(id, false);
            TimerEventSubscriptionCollection timerEventSubscriptions = (TimerEventSubscriptionCollection)SubscriptionHelper.GetRootActivity(context.Activity).GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);            
            timerEventSubscriptions.Add(item);
            // Equal to id, since the subscription was constructed with it.
            return item.SubscriptionId;
        }

        /// <summary>
        /// Follows Parent links to the top: an activity inside a sequence inside the workflow
        /// returns the workflow itself, and a root activity returns itself.
        /// </summary>
        private static Activity GetRootActivity(Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            Activity current = activity;
            while (current.Parent != null)
            {
                current = current.Parent;
            }
            return current;
        }

        #region MessageEventSubscription

        /// <summary>
        /// Single-token form that wraps the name and the value into one-element arrays.
        /// </summary>
        internal static Guid CreateExternalEventSubscription(ActivityExecutionContext context, Guid worklfowInstanceId, Type interfaceType, string eventName, string correlationTokenName, Guid correlationValue, out WorkflowQueue queue)
        {
            return CreateExternalEventSubscription(context, worklfowInstanceId, interfaceType, eventName, new string[] { correlationTokenName }, new object[] { correlationValue }, out queue);
        }

        internal static Guid CreateExternalEventSubscription(ActivityExecutionContext context, Guid workflowInstanceId, Type interfaceType, string eventName, string[] correlationTokenNames, object[] correlationValues, out WorkflowQueue queue)
        {
            WorkflowQueuingService queuingService = context.GetService<WorkflowQueuingService>();
            List<CorrelationProperty> correlationProperties = new List<CorrelationProperty>();

            // Names and values are paired by index, so correlationValues must be at least as long
            // as correlationTokenNames or the indexing throws.
            for (int i = 0; i < correlationTokenNames.Length; i++)
            {
                correlationProperties.Add(new CorrelationProperty(correlationTokenNames[i], correlationValues[i]));
            }
            // The queue name combines interface type, event name and correlation properties, so a
            // second subscription with the same three reuses the existing queue instead of
            // creating one.
            EventQueueName subscribingQueueName = new EventQueueName(interfaceType, eventName, correlationProperties);
            if (!queuingService.Exists(subscribingQueueName))
            {
                // Created transactional, unlike the timer queue.
                queue = queuingService.CreateWorkflowQueue(subscribingQueueName, true);
            }
            else
            {
                queue = queuingService.GetWorkflowQueue(subscribingQueueName);
            }

            MessageEventSubscription subscription = new MessageEventSubscription(subscribingQueueName, workflowInstanceId);

            subscription.InterfaceType = interfaceType;
            subscription.MethodName = eventName;
            
            WorkflowSubscriptionService wfSubscriptionService =
                (WorkflowSubscriptionService)context.GetService(typeof(WorkflowSubscriptionService));
            // Without a WorkflowSubscriptionService the queue still exists and an ID is still
            // returned, but no subscription is registered.
            if (wfSubscriptionService != null)
            {
                if (correlationValues != null)
                {
                    foreach (CorrelationProperty correlationProperty in correlationProperties)
                    {
                        subscription.CorrelationProperties.Add(correlationProperty);
                    }
                }
                wfSubscriptionService.CreateSubscription(subscription);
            }

            return subscription.SubscriptionId;
        }

        /// <summary>
        /// Unregisters the listener and deletes the queue only if that queue exists, then deletes
        /// the subscription if the subscription service is present; either step can happen without
        /// the other.
        /// </summary>
        internal static void DeleteExternalEventSubscription(ActivityExecutionContext context, IActivityEventListener<QueueEventArgs> targetActivity, IComparable queueId, Guid subscriptionId)
        {
            WorkflowQueuingService queuingService = context.GetService<WorkflowQueuingService>();
            if (queuingService.Exists(queueId))
            {
                queuingService.GetWorkflowQueue(queueId).UnregisterForQueueItemAvailable(targetActivity);
                queuingService.DeleteWorkflowQueue(queueId);
            }
            WorkflowSubscriptionService wfSubscriptionService =
                     (WorkflowSubscriptionService)context.GetService(typeof(WorkflowSubscriptionService));
            if (wfSubscriptionService != null)
            {
                wfSubscriptionService.DeleteSubscription(subscriptionId);
            }
        }

        #endregion
    }
}
