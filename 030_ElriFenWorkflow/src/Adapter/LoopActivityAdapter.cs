/*
 * Adapter that ties the loop activity together: each read of ActivityDesigner or RuntimeActivity
 * creates a new LoopActivityDesigner or runtime LoopActivity, and ActivityEntityType reports
 * LoopParameter as the entity type.
 */
namespace ElriFen.Workflow.Adapter
{
    using System;
    using System.Workflow.ComponentModel;
    using ElriFen.Workflow.Common;
    using ElriFen.Workflow.Designer;
    using ElriFen.Workflow.Model.Activities;
    using ElriFen.Workflow.Runtime.Activities;

    public class LoopActivityAdapter : IActivityAdapter
    {
        /// <summary>
        /// Gets the activity designer.
        /// </summary>
        public ElriFen.Workflow.Designer.ActivityDesignerBase ActivityDesigner
        {
            // No instance is shared between callers, because every get returns a new object.
            get { return new LoopActivityDesigner(); }
        }

        /// <summary>
        /// Gets the runtime activity.
        /// </summary>
        public System.Workflow.ComponentModel.Activity RuntimeActivity
        {
            get { return new ElriFen.Workflow.Runtime.Activities.LoopActivity(); }
        }

        public Type ActivityEntityType
        {
            get { return typeof(LoopParameter); }
        }
    }
}
