namespace ElriFen.EnterpriseSolution.ExportImportModule
{
    public partial class ExportPermissionSetsForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
