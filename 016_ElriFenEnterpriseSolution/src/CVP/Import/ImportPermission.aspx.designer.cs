namespace ElriFen.EnterpriseSolution.CVP.Import
{
    public partial class ImportPermission
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label FileNameLabel;
        protected global::System.Web.UI.WebControls.FileUpload ConfigFileUpload;
        protected global::System.Web.UI.WebControls.Label ErrorLabel;
        protected global::System.Web.UI.WebControls.Label ImportNote;
        protected global::System.Web.UI.WebControls.Button OKButton;
        protected global::System.Web.UI.WebControls.Button CancelButton;
    }
}
