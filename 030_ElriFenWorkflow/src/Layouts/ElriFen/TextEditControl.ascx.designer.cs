namespace ElriFen.Workflow.Layouts.ElriFen
{
    public partial class TextEditControl
    {
        protected global::System.Web.UI.WebControls.Panel panel1;

        protected global::ElriFen.Workflow.Controls.ColumnPicker ColumnPicker1;

        protected global::System.Web.UI.WebControls.Panel panel2;

        protected global::ElriFen.Workflow.Controls.TinyMceEditor TinyMCE;

        protected global::System.Web.UI.WebControls.TextBox txtBody;

        protected global::ElriFen.SharePoint.WebControls.ColumnPicker spbColumnPicker;
    }
}
