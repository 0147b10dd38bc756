/*
 * Serializable base giving each activity configuration the WorkflowId of its workflow.
 */
using System;

namespace ElriFen.Workflow.Model
{
    [Serializable()]
    public abstract class ActivityConfigBase
    {
        public string WorkflowId { get; set; }
    }
}
