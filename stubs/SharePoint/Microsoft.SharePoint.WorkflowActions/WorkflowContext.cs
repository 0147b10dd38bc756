// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions): the SharePoint objects a declarative
// workflow runs against, made by ApplyActivation from the activation properties.
using System;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint.WorkflowActions
{
    [Serializable]
    public partial class WorkflowContext
    {
        public WorkflowContext()
        {
        }

        internal WorkflowContext(SPWorkflowActivationProperties properties)
        {
            Initialize(properties);
        }

        public SPWeb Web { get; private set; }

        public string ListId { get; private set; }

        public int ItemId { get; private set; }

        public Guid WorkflowInstanceId { get; private set; }

        internal void Initialize(SPWorkflowActivationProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            Web = properties.Web;
            ListId = properties.ListId == Guid.Empty ? string.Empty : properties.ListId.ToString("B");
            ItemId = properties.ItemId;
            WorkflowInstanceId = properties.WorkflowId;
        }

        public SPListItem GetListItem(SPList list, int id)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            return list.GetItemById(id);
        }
    }

    // Builds the workflow context from the activation properties (both usually bound to root fields).
    public sealed class ApplyActivation : System.Workflow.ComponentModel.Activity
    {
        public static System.Workflow.ComponentModel.DependencyProperty __ContextProperty = System.Workflow.ComponentModel.DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(ApplyActivation));
        public static System.Workflow.ComponentModel.DependencyProperty __WorkflowPropertiesProperty = System.Workflow.ComponentModel.DependencyProperty.Register("__WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(ApplyActivation));

        public WorkflowContext __Context
        {
            get { return (WorkflowContext)GetValue(__ContextProperty); }
            set { SetValue(__ContextProperty, value); }
        }

        public SPWorkflowActivationProperties __WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(__WorkflowPropertiesProperty); }
            set { SetValue(__WorkflowPropertiesProperty, value); }
        }

        protected internal override System.Workflow.ComponentModel.ActivityExecutionStatus Execute(System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
        {
            __Context = new WorkflowContext(__WorkflowProperties);
            return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
        }
    }
}
