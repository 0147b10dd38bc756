/*
 * Links the query-data workflow step to its designer, its runtime activity and its
 * QueryDataParameter settings type. Each read of ActivityDesigner or RuntimeActivity builds a new
 * object, so callers never share an instance.
 */
using System;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Adapter
{
    /// <summary>Pairs the query-data step's designer, runtime activity and settings type.</summary>
    public class QueryDataActivityAdapter : IActivityAdapter
    {
        public ActivityDesignerBase ActivityDesigner
        {
            get { return new QueryDataActivityDesigner(); }
        }

        public Activity RuntimeActivity
        {
            get { return new ElriFen.Workflow.Runtime.Activities.QueryDataActivity(); }
        }

        public Type ActivityEntityType
        {
            get { return typeof(QueryDataParameter); }
        }
    }
}
