// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the states of a workflow instance.
using System;

namespace Microsoft.SharePoint.Workflow
{
    [Flags]
    public enum SPWorkflowState
    {
        None = 0,
        Running = 2,
        Completed = 4,
        Cancelled = 8,
        Terminated = 128,
        NotStarted = 2048,
    }
}
