/*
 * Holds the condition settings of a workflow step, and the binder attributes name the properties
 * that receive workflow variables, context, properties and variable types. ConditionString
 * serializes the condition for parameter mapping and is empty when there is no condition. Validate
 * passes only when IsValid is set, a condition exists, and that condition reports no bad
 * references in the workflow's reference context. An exception during the check counts as invalid.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using Microsoft.SharePoint;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Runtime;
using ElriFen.Workflow.Runtime.Activities;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Model.Activities
{
    [Serializable]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowContextBinder(PropertyName = "Context")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    public class ConditionParameter : ActivityConfigBase, IValidatable
    {
        public Condition Condition
        {
            get;
            set;
        }

        [WorkflowParameterMapping()]
        public string ConditionString
        {
            get
            {
                return Condition==null?string.Empty:SerializeUtil.Seralize(Condition);
            }
        }

        public bool IsValid { get; set; }

        public bool Validate()
        {
            if (!IsValid)
            {
                return false;
            }
            // The reference context is disposed once the check ends, even when the method returns
            // from inside the try block.
            using (ReferenceContext context = new Controls.Data.WorkflowReferenceContext(WorkflowId))
            {
                if (Condition != null)
                {
                    try
                    {
                        return Condition.CheckBadReference(context).Count == 0;
                    }
                    catch { }
                }
            }
            return false;
        }
    }
}
