/*
 * Supplies the parts of the delay step: each property read returns a new DelayActivityDesigner for
 * the designer, a new DelayMinutesActivity for the runtime, and DelayParameter as its entity type.
 */
using System;
using ElriFen.Workflow.Designer;
using System.Workflow.ComponentModel;
using ElriFen.Workflow.Runtime.Activities;
using ElriFen.Workflow.Runtime;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Adapter
{
    public class DelayActivityAdapter : IActivityAdapter
    {
        public ActivityDesignerBase ActivityDesigner
        {
            get { return new DelayActivityDesigner(); }
        }

        public Activity RuntimeActivity
        {
            get { return new DelayMinutesActivity(); }
        }

        public Type ActivityEntityType
        {
            get { return typeof(DelayParameter); }
        }
    }
}
