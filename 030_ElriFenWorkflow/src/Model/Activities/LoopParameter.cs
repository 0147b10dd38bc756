/*
 * Holds a loop activity's settings: a condition, an optional maximum iteration count and a
 * validity flag. The class attributes name the properties the binders address for workflow
 * variables, properties, variable types and context. The mapped properties expose the condition as
 * a serialized string.
 */
using System;
using ElriFen.Workflow.Runtime;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;

namespace ElriFen.Workflow.Model.Activities
{
    [Serializable]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    [WorkflowContextBinder(PropertyName = "Context")]
    public class LoopParameter: ActivityConfigBase, IValidatable
    {
        public Condition LoopCondition { get; set; }

        [WorkflowParameterMapping(TargetPropertyName="ConditionString")]
        public string ConditionString
        {
            // Read-only and recomputed on each read by serializing LoopCondition, with an empty
            // string when no condition is set.
            get
            {
                if (LoopCondition != null)
                {
                    return SerializeUtil.Seralize(LoopCondition);                  
                }
                return string.Empty;
            }
        }

        [WorkflowParameterMapping]
        public bool EnableMaxLoopCount { get; set; }
        
        [WorkflowParameterMapping]
        public int MaxLoopCount { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// Returns true only when IsValid is set, a condition exists and CheckBadReference finds no
        /// bad references in a reference context for this workflow.
        /// </summary>
        public bool Validate()
        {
            if (!IsValid)
            {
                return false;
            }
            // The context is disposed when the block ends, including on the return from inside it.
            using (ReferenceContext context = new WorkflowReferenceContext(WorkflowId))
            {
                if (LoopCondition != null)
                {
                    // Any exception from the reference check is swallowed, so the method falls
                    // through to false.
                    try
                    {
                        return LoopCondition.CheckBadReference(context).Count == 0;
                    }
                    catch
                    {
                    }
                }
            }            
            return false;
        }
    }
}
