/*
 * Two hooks named for before and after child creation, each receiving the root workflow activity.
 */
using Microsoft.SharePoint.WorkflowActions;

namespace ElriFen.Workflow.Runtime
{
    public interface IActivityBuilder
    {
         void BeforeCreateChildren(RootWorkflowActivityWithData rootActivity);

         void AfterCreateChildren(RootWorkflowActivityWithData rootActivity);
    }
}
