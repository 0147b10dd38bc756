// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): what a workflow instance is started with;
// SPWorkflowManager fills it and delivers it with the OnWorkflowActivated event.
using System;

namespace Microsoft.SharePoint.Workflow
{
    [Serializable]
    public partial class SPWorkflowActivationProperties
    {
        public SPWorkflowActivationProperties()
        {
        }

        public Guid WorkflowId { get; internal set; }

        public SPWorkflow Workflow { get; internal set; }

        public SPWeb Web { get; internal set; }

        public SPList List { get; internal set; }

        public SPListItem Item { get; internal set; }

        internal Guid ListId { get; set; }

        public int ItemId { get; internal set; }

        public SPList TaskList { get; internal set; }

        internal SPList HistoryList { get; set; }

        public string AssociationData { get; internal set; }

        internal string InitiationData { get; set; }

        public SPUser OriginatorUser { get; internal set; }
        public SPSite Site { get; internal set; }
    }
}
