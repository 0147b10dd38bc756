/*
 * Designer for a branch that starts out valid, lays its child designers out between drop zones
 * before the normal child rendering, and reports Branch as its extra class name.
 */
using System.Web.UI;
using System.Workflow.ComponentModel.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Workflow.Designer
{
    public class BranchActivityDesigner : ActivityDesignerBase
    {
        public BranchActivityDesigner()
            : base()
        {
            //默认有效
            this.IsValid = true;
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // A zone goes first and one follows every child, so two children give zone, child,
            // zone, child, zone; with no children a single zone is still added.
            Controls.Add(new DropZone());

            if (this.SubActivities != null && this.SubActivities.Count > 0)
            {
                foreach (ActivityDesignerBase childDesigner in this.SubActivities)
                {
                    Controls.Add(childDesigner);
                    Controls.Add(new DropZone());
                }
            }

            base.RenderChildren(writer);
        }

        public override string ExtentionClassNames
        {
            get
            {
                return "Branch";
            }
        }
    }
}
