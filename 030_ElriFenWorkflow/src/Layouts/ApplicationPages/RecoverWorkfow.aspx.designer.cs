namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class RecoverWorkfow
    {
        protected global::System.Web.UI.WebControls.Label lblHit;

        protected global::System.Web.UI.WebControls.Button btnOk;

        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
