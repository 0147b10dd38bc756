/*
 * A workflow activity that registers a timer event due after Duration and then finishes at once.
 * Execute looks up the timer center list of the context's web and stores its id in ListGuid. It
 * then subscribes the event and stores the returned id in EventID. Those two properties are its
 * output, and Context must be set before it runs.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using Activity = System.Workflow.ComponentModel.Activity;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Runtime.Activities
{    
    public class SubscribeTimeEventActivity : Activity
    {
        #region Constructor

        public SubscribeTimeEventActivity()
        {
        }

        public SubscribeTimeEventActivity(string Name)
            : base(Name)
        {
        }
        #endregion

        #region DependencyProperty Definitions
        /// <summary>
        /// Added to the server's local time at execution; for example, 2 hours at 10:00 gives a due
        /// time of 12:00.
        /// </summary>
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

        /// <summary>
        /// ListGuid and EventID are output values written by Execute, so any values set beforehand
        /// are overwritten.
        /// </summary>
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

        public int EventID
        {
            get
            {
                return (int)GetValue(EventIDProperty);
            }

            set
            {
                SetValue(EventIDProperty, value);
            }
        }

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
        public static DependencyProperty ListGuidProperty = DependencyProperty.Register("ListGuid", typeof(Guid), typeof(SubscribeTimeEventActivity));
        public static DependencyProperty EventIDProperty = DependencyProperty.Register("EventID", typeof(int), typeof(SubscribeTimeEventActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(SubscribeTimeEventActivity));

        #endregion

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The activity returns Closed without waiting, so the workflow continues straight away
            // and nothing here waits for the timer to fire.
            ListGuid = new TimerCenter().GetTimerCenterList(Context.Web).ID;
            EventID = TimerCenter.SubscribeTimerEvent(DateTime.Now.Add(Duration), Context.Web);
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// This field is declared after Execute, but static fields are set when the type
        /// initializes, before any activity runs, so the position has no effect.
        /// </summary>
        public static DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(SubscribeTimeEventActivity));
        
    }
}
