/*
 * Waits for a time span by means of a SharePoint timer subscription. Execute computes the UTC
 * deadline, subscribes, keeps the subscription ID and queue name in dependency properties, and
 * registers for the queue. It returns Executing, so the activity stays open. When the timer item
 * arrives, OnEvent deletes the subscription and closes the activity.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class DelayMinutesActivity : Activity, IActivityEventListener<QueueEventArgs>
    {
        public static DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(DelayMinutesActivity));

        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(DelayMinutesActivity));

        public static DependencyProperty SubscriptionIDProperty = DependencyProperty.Register("SubscriptionID", typeof(Guid), typeof(DelayMinutesActivity));

        private static readonly DependencyProperty QueueNameProperty = DependencyProperty.Register("QueueName", typeof(IComparable), typeof(DelayMinutesActivity));

        private IComparable QueueName
        {
            get
            {
                return (IComparable)GetValue(QueueNameProperty);
            }
            set
            {
                SetValue(QueueNameProperty, value);
            }
        }

        private Guid SubscriptionID
        {
            get
            {
                return (Guid)GetValue(SubscriptionIDProperty);
            }
            set
            {
                SetValue(SubscriptionIDProperty, value);
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return (TimeSpan)GetValue(DurationProperty);
            }
            set
            {
                SetValue(DurationProperty, value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // A Duration of five minutes started at 10:00 UTC gives a deadline of 10:05 UTC.
            DateTime waitForDateTime = DateTime.UtcNow+Duration;
            WorkflowQueue workflowQueue;
            SubscriptionID = SubscriptionHelper.CreateTimerEventSubscription(executionContext, WorkflowInstanceId, waitForDateTime, out workflowQueue);
            QueueName = workflowQueue.QueueName;     
            // Registering with QualifiedName routes the queue's item-available event to OnEvent on
            // this activity.
            workflowQueue.RegisterForQueueItemAvailable(this, QualifiedName);

            return ActivityExecutionStatus.Executing;
        }



        public void OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            // This relies on the sender being the ActivityExecutionContext and on the
            // SubscriptionID saved by Execute.
            SubscriptionHelper.DeleteTimerEventSubscription(context, this, SubscriptionID);
            context.CloseActivity();
        }
    }
}
