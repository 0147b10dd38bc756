// Stand-in for Microsoft.SharePoint.WebControls.TemplateBasedControl, added for Batch Edit (023): the child controls are
// made for the TemplateName in force, and made anew when a page sets another TemplateName after they were made (Batch
// Edit's one-by-one pages choose their form's template in OnLoad, after the posted data has looked for its controls).
// As SharePoint's, the control makes its child controls when they are asked for (the one-by-one form looks for its
// fields in its OnInit, to put the values kept for the next item into them).
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class TemplateBasedControl
    {
        private string childControlsTemplateName;

        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        protected override void EnsureChildControls()
        {
            if (ChildControlsCreated && childControlsTemplateName != TemplateName)
                ChildControlsCreated = false;
            if (ChildControlsCreated)
                return;
            childControlsTemplateName = TemplateName;
            MakeChildControls();
        }

        // Makes the child controls (CreateChildControls, through Control.EnsureChildControls).
        protected virtual void MakeChildControls()
        {
            base.EnsureChildControls();
        }
    }
}
