/*
 * Exception for a workflow that cannot be found; the parameterless form takes its message from the
 * core resource text under Exception_WorkflowNotExist.
 */
using System;

namespace ElriFen.Workflow.Common
{
    public class WorkflowNotExistException:Exception
    {
        public WorkflowNotExistException():this(ProjectGlobal.ResourceManager.Core.GetText("Exception_WorkflowNotExist"))
        {
        }

        public WorkflowNotExistException(string message) : base(message)
        {
        }
    }
}
