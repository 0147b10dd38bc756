// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions): the first activity of a SharePoint
// workflow; it waits for the activation event that SPWorkflowManager raises when it starts the
// instance, and stores the activation properties and workflow id in its (usually bound) properties.
using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint.WorkflowActions
{
    public sealed class OnWorkflowActivated : HandleExternalEventActivity
    {
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(OnWorkflowActivated));
        public static DependencyProperty WorkflowIdProperty = DependencyProperty.Register("WorkflowId", typeof(Guid), typeof(OnWorkflowActivated));

        public OnWorkflowActivated()
        {
            InterfaceType = typeof(ISharePointService);
            EventName = "OnWorkflowActivated";
        }

        public override Type InterfaceType
        {
            get { return typeof(ISharePointService); }
            set { }
        }

        public override string EventName
        {
            get { return "OnWorkflowActivated"; }
            set { }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(WorkflowPropertiesProperty); }
            set { SetValue(WorkflowPropertiesProperty, value); }
        }

        public Guid WorkflowId
        {
            get { return (Guid)GetValue(WorkflowIdProperty); }
            set { SetValue(WorkflowIdProperty, value); }
        }

        protected override void OnInvoked(EventArgs e)
        {
            SPActivationEventArgs activation = e as SPActivationEventArgs;
            if (activation != null)
            {
                WorkflowProperties = activation.Properties;
                WorkflowId = activation.Properties.WorkflowId;
            }
        }
    }

    // The item SPWorkflowManager delivers to the activation queue.
    [Serializable]
    internal sealed class SPActivationEventArgs : ExternalDataEventArgs
    {
        public SPActivationEventArgs(SPWorkflowActivationProperties properties)
            : base(properties.WorkflowId)
        {
            Properties = properties;
        }

        public SPWorkflowActivationProperties Properties { get; private set; }
    }
}
