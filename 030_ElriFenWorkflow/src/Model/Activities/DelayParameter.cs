/*
 * Delay activity settings: days, hours and minutes combined into one TimeSpan that is mapped to
 * the activity's Duration property.
 */
using System;
using System.Linq.Expressions;
using ElriFen.Workflow.Runtime;

namespace ElriFen.Workflow.Model.Activities
{
    [Serializable]
    public class DelayParameter : ActivityConfigBase, IValidatable
    {
        public int Days { get; set; }

        public int Hours { get; set; }

        public int Minutes { get; set; }

        [WorkflowParameterMapping(TargetPropertyName = "Duration")]
        public TimeSpan TimeoutDuration
        {
            get
            {
                // Example: 1 day, 2 hours and 90 minutes give 1.03:30:00, since TimeSpan carries
                // the overflow.
                return new TimeSpan(Days, Hours, Minutes, 0);
            }
        }

        public bool Validate()
        {
            return true;
        }
    }
}
