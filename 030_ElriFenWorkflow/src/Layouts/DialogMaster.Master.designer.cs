namespace ElriFen.Workflow.Layouts
{
    public partial class DialogMaster
    {
        protected global::System.Web.UI.WebControls.Button OkButton;
        protected global::System.Web.UI.WebControls.Button CancelButton;
        protected global::ElriFen.Workflow.Controls.VariablePicker variablePicker1;
    }
}
