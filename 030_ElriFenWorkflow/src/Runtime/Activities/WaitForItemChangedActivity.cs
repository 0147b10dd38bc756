/*
 * Suspends the workflow until an OnItemChanged external event arrives for the list item identified
 * by ListGuid and ItemId. Execute resolves the list and item through __Context, picks a
 * correlation Guid, creates an event subscription with a queue, asks IListItemService to watch the
 * item and listens on that queue. OnEvent rebuilds the same queue name from the same three
 * correlation values, deletes the subscription and closes the activity. CorrelationGuid and
 * ChangedSubscriptionGuid carry state from Execute to OnEvent, so Execute must run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Workflow.Activities.Rules;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Workflow.Runtime.Activities
{
    /// <summary>
    /// This Activity will pend until the initialize item changes
    /// </summary>
    public class WaitForItemChangedActivity : Activity, IActivityEventListener<QueueEventArgs>
    {
        /// <summary>
        /// Must be set or bound before Execute runs, because Execute reads its Web and calls
        /// GetListItem on it.
        /// </summary>
        public static DependencyProperty __ContextProperty = DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(WaitForItemChangedActivity));
        /// <summary>
        /// Written by Execute and read by OnEvent to delete the same subscription.
        /// </summary>
        public static DependencyProperty ChangedSubscriptionGuidProperty = DependencyProperty.Register("ChangedSubscriptionGuid", typeof(Guid), typeof(WaitForItemChangedActivity));
        /// <summary>
        /// First of the three correlation values, with ListGuid and ItemId, that identify the event
        /// queue.
        /// </summary>
        public static DependencyProperty CorrelationGuidProperty = DependencyProperty.Register("CorrelationGuid", typeof(Guid), typeof(WaitForItemChangedActivity));
        public static DependencyProperty ItemIdProperty = DependencyProperty.Register("ItemId", typeof(int), typeof(WaitForItemChangedActivity));
        public static DependencyProperty ListGuidProperty = DependencyProperty.Register("ListGuid", typeof(Guid), typeof(WaitForItemChangedActivity));

        public WorkflowContext __Context
        {
            get { return (WorkflowContext)this.GetValue(__ContextProperty); }
            set { this.SetValue(__ContextProperty, value); }
        }

        public Guid ChangedSubscriptionGuid
        {
            get { return (Guid)this.GetValue(ChangedSubscriptionGuidProperty); }
            set { this.SetValue(ChangedSubscriptionGuidProperty, value); }
        }

        public Guid CorrelationGuid
        {
            get { return (Guid)this.GetValue(CorrelationGuidProperty); }
            set { this.SetValue(CorrelationGuidProperty, value); }
        }

        public int ItemId
        {
            get { return (int)this.GetValue(ItemIdProperty); }
            set { this.SetValue(ItemIdProperty, value); }
        }

        public Guid ListGuid
        {
            get { return (Guid)this.GetValue(ListGuidProperty); }
            set { this.SetValue(ListGuidProperty, value); }
        }

        /// <summary>
        /// Execute the activity
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            WorkflowQueue queue;
            var spList = this.__Context.Web.Lists[ListGuid];

            // For a list backed by an external data source, no subscription or queue listener is
            // created, and the activity stays Executing.
            if (spList.HasExternalDataSource) 
            {
                return ActivityExecutionStatus.Executing;
            }

            var listItemService = context.GetService<IListItemService>();
            var spItem = this.__Context.GetListItem(spList, ItemId);

            // When the list has the built-in GUID field, the item's GUID becomes the correlation
            // id, so it is stable for that item; otherwise a random Guid is used.
            if (spList.Fields.Contains(SPBuiltInFieldId.GUID))
            {
                CorrelationGuid = new Guid((string)spItem[SPBuiltInFieldId.GUID]);
            }
            else
            { 
                CorrelationGuid = Guid.NewGuid();
            }

            // The names and values, in this order, define the queue name; OnEvent must rebuild
            // exactly the same pairs to find this subscription.
            ChangedSubscriptionGuid = SubscriptionHelper.CreateExternalEventSubscription(context, WorkflowInstanceId, typeof(IListItemService), "OnItemChanged", new string[] { "id", "listId", "itemId" }, new object[] { this.CorrelationGuid, this.ListGuid, this.ItemId }, out queue);
            // Called with the same correlation values as the subscription, so the raised event
            // lands on the queue created above.
            listItemService.InitializeForEvent(CorrelationGuid, ListGuid, ItemId);
            // OnEvent is called when an item reaches this queue.
            queue.RegisterForQueueItemAvailable(this);

            // Returning Executing keeps the activity open until OnEvent closes it.
            return ActivityExecutionStatus.Executing;
        }

        /// <summary>
        /// when the event is triggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="qea"></param>
        void IActivityEventListener<QueueEventArgs>.OnEvent(object sender, QueueEventArgs qea)
        {
            var context = sender as ActivityExecutionContext;
            string[] propertyNames = new string[] { "id", "listId", "itemId" };
            object[] itemKeys = new object[] { this.CorrelationGuid, this.ListGuid, this.ItemId };
            List<CorrelationProperty> correlationPropertyList = new List<CorrelationProperty>();
            // Pairs each name with the value at the same index, for example "id" with
            // CorrelationGuid.
            for (int i = 0; i < propertyNames.Length; i++)
            {
                correlationPropertyList.Add(new CorrelationProperty(propertyNames[i], itemKeys[i]));
            }
            EventQueueName queueName = new EventQueueName(typeof(IListItemService), "OnItemChanged", correlationPropertyList);

            // The subscription is removed before the activity closes.
            SubscriptionHelper.DeleteExternalEventSubscription(context, this, queueName, ChangedSubscriptionGuid);

            context.CloseActivity();
        }
    }
}
