using System.Collections.Generic;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Controls.Data
{
    /// <summary>
    /// The reference context of a workflow's settings: the variables a condition or text may refer
    /// to are those of the workflow's draft.
    /// </summary>
    public class WorkflowReferenceContext : ReferenceContext
    {
        private readonly string workflowId;

        public WorkflowReferenceContext(string workflowId)
        {
            this.workflowId = workflowId;
        }

        public override List<Variable> GetVariables()
        {
            Model.Workflow workflow = new WorkflowRepository().GetWorkflow(workflowId, VersionType.Draft);
            return (workflow == null || workflow.Variables == null) ? new List<Variable>() : workflow.Variables;
        }
    }
}
