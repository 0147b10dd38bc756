/*
 * Supplies the pieces for a conditional step: a ConditionalActivityDesigner for the designer page,
 * a ConditionActivity for the runtime and ConditionParameter as its configuration type. Each
 * getter builds a new instance on every call.
 */
using System;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Runtime.Activities;
using System.Workflow.ComponentModel;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Adapter
{
    class ConditionalActivityAdapter : IActivityAdapter
    {

        public ActivityDesignerBase ActivityDesigner
        {
            get
            {
                return new ConditionalActivityDesigner();
            }
        }

        public Activity RuntimeActivity
        {
            get
            {
                return new ConditionActivity();
            }
        }

        public Type ActivityEntityType
        {
            get
            {
                return typeof(ConditionParameter);
            }
        }
    }
}
