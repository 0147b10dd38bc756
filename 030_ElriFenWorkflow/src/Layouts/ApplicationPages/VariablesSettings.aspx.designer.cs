namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class VariablesSettings
    {
        protected global::System.Web.UI.WebControls.Repeater VariablesRepeater;

        protected global::System.Web.UI.WebControls.Literal addNewVarible;

        protected global::System.Web.UI.WebControls.Button btnOK;

        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
    }
}
