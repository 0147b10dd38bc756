// Stand-in for SharePoint (Microsoft.SharePoint), workflow area: the workflow manager of a site collection.
using System;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        public SPWorkflowManager WorkflowManager
        {
            get { return new SPWorkflowManager(this); }
        }
    }
}
