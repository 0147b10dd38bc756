// Stand-in for Microsoft.SharePoint.WebControls.TemplateBasedControl, added for Batch Edit (023): the child controls are
// made for the TemplateName in force, and made anew when a page sets another TemplateName after they were made (Batch
// Edit's one-by-one pages choose their form's template in OnLoad, after the posted data has looked for its controls).
namespace Microsoft.SharePoint.WebControls
{
    public partial class TemplateBasedControl
    {
        private string childControlsTemplateName;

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
