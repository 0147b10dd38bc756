/*
 * Pairs a branch activity's designer with its runtime activity; each getter builds a new instance
 * per call, and no entity type is supplied.
 */
using System.Workflow.ComponentModel;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Runtime.Activities;

namespace ElriFen.Workflow.Adapter
{
    public class BranchActivityAdapter : IActivityAdapter
    {
        public ActivityDesignerBase ActivityDesigner
        {
            get { return new BranchActivityDesigner(); }
        }

        public Activity RuntimeActivity
        {
            get { return new BranchActivity(); }
        }

        public System.Type ActivityEntityType
        {
            get { return null; }
        }
    }
}
