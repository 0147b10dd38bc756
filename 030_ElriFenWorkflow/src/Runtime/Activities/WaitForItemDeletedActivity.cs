/*
 * Waits until a particular list item is deleted by subscribing to the OnItemDeleted event of
 * IListItemService. Execute chooses a correlation id and creates an event queue subscription keyed
 * by that id, the list and the item. It primes the list item service and listens on the queue,
 * staying Executing. When a queue item arrives, OnEvent rebuilds the same queue name from the same
 * three values, deletes the subscription and closes. CorrelationGuid, ListGuid and ItemId must
 * therefore stay the same between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using System.Workflow.Runtime;
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class WaitForItemDeletedActivity : Activity, IActivityEventListener<QueueEventArgs>
    {
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(WaitForItemDeletedActivity));
        /// <summary>
        /// Stores the subscription id returned in Execute, so that OnEvent can delete the same
        /// subscription.
        /// </summary>
        public static DependencyProperty ChangedSubscriptionGuidProperty = DependencyProperty.Register("ChangedSubscriptionGuid", typeof(Guid), typeof(WaitForItemDeletedActivity));
        public static DependencyProperty CorrelationGuidProperty = DependencyProperty.Register("CorrelationGuid", typeof(Guid), typeof(WaitForItemDeletedActivity));
        public static DependencyProperty ItemIdProperty = DependencyProperty.Register("ItemId", typeof(int), typeof(WaitForItemDeletedActivity));
        public static DependencyProperty ListGuidProperty = DependencyProperty.Register("ListGuid", typeof(Guid), typeof(WaitForItemDeletedActivity));

        public WorkflowContext Context
        {
            get
            {
                return (WorkflowContext)GetValue(ContextProperty);
            }
            set
            {
                SetValue(ContextProperty, value);
            }
        }

        public Guid ChangedSubscriptionGuid
        {
            get
            {
                return (Guid)GetValue(ChangedSubscriptionGuidProperty);
            }
            set
            {
                SetValue(ChangedSubscriptionGuidProperty, value);
            }
        }

        public Guid CorrelationGuid
        {
            get
            {
                return (Guid)GetValue(CorrelationGuidProperty);
            }
            set
            {
                SetValue(CorrelationGuidProperty, value);
            }
        }

        public int ItemId
        {
            get
            {
                return (int)GetValue(ItemIdProperty);
            }
            set
            {
                SetValue(ItemIdProperty, value);
            }
        }

        public Guid ListGuid
        {
            get
            {
                return (Guid)GetValue(ListGuidProperty);
            }
            set
            {
                SetValue(ListGuidProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            SPList list = Context.Web.Lists[ListGuid];
            // For lists backed by an external data source, no subscription is made and the
            // activity just reports Executing.
            if (list.HasExternalDataSource)
            {
                return ActivityExecutionStatus.Executing;
            }
            IListItemService listItemService = (IListItemService)context.GetService(typeof(IListItemService));
            SPListItem itemById = Context.GetListItem(list, ItemId);
            // The item's built-in GUID field, which is read as a string and parsed, becomes the
            // correlation id. Lists without that field get a new random id instead.
            if (list.Fields.Contains(SPBuiltInFieldId.GUID))
            {
                CorrelationGuid = new Guid((string)itemById[SPBuiltInFieldId.GUID]);
            }
            else
            {
                CorrelationGuid = Guid.NewGuid();
            }
            // Deleted Item 
            WorkflowQueue subscription;
            // The three correlation names are paired by position with their values: "id" with
            // CorrelationGuid, "listId" with ListGuid and "itemId" with ItemId. The queue that
            // receives the deletion event is returned through subscription.
            ChangedSubscriptionGuid = SubscriptionHelper.CreateExternalEventSubscription(context, WorkflowInstanceId, typeof(IListItemService), "OnItemDeleted", new string[] { "id", "listId", "itemId" }, new object[] { CorrelationGuid, ListGuid, ItemId }, out subscription);
            // Prepares the list item service to raise events for the same correlation id, list and
            // item used in the subscription.
            listItemService.InitializeForEvent(CorrelationGuid, ListGuid, ItemId);
            // Queue listening makes OnEvent run when the deletion event arrives.
            subscription.RegisterForQueueItemAvailable(this);
            return ActivityExecutionStatus.Executing;
        }

        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs qea)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            List<CorrelationProperty> properties = new List<CorrelationProperty>();
            string[] propertyNames = new string[] { "id", "listId", "itemId" };
            object[] itemKeys = new object[] { CorrelationGuid, ListGuid, ItemId };
            // Rebuilds the correlation properties in the same order and with the same values as
            // Execute, so the EventQueueName below matches the subscribed queue.
            for (int i = 0; i < propertyNames.Length; i++)
            {
                properties.Add(new CorrelationProperty(propertyNames[i], itemKeys[i]));
            }
            EventQueueName name = new EventQueueName(typeof(IListItemService), "OnItemDeleted", properties);
            // Removes the subscription before closing, so it does not outlive the activity.
            SubscriptionHelper.DeleteExternalEventSubscription(context, this, name, ChangedSubscriptionGuid);
            context.CloseActivity();
        }
    }
}
