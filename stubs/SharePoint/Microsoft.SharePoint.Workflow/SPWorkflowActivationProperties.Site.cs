// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the site collection a workflow runs in.
using System;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowActivationProperties
    {
        public SPSite Site { get; internal set; }
    }
}
