// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): how StartWorkflow runs an instance; the
// stand-in always runs it on the calling thread until it waits or ends.
using System;

namespace Microsoft.SharePoint.Workflow
{
    [Flags]
    public enum SPWorkflowRunOptions
    {
        Synchronous = 0,
        AsynchronousIfHasErrors = 4,
    }
}
