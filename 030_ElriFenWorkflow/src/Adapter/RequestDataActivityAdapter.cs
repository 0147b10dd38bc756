/*
 * Links the request-data workflow step to its designer, its runtime activity and its
 * RequestDataConfig settings type. Each read of ActivityDesigner or RuntimeActivity builds a new
 * object, so callers never share an instance.
 */
using System;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Adapter
{
    /// <summary>Pairs the request-data step's designer, runtime activity and settings type.</summary>
    public class RequestDataActivityAdapter : IActivityAdapter
    {
        public ActivityDesignerBase ActivityDesigner
        {
            get { return new RequestDataActivityDesigner(); }
        }

        public Activity RuntimeActivity
        {
            get { return new ElriFen.Workflow.Runtime.Activities.RequestDataActivity(); }
        }

        public Type ActivityEntityType
        {
            get { return typeof(RequestDataConfig); }
        }
    }
}
