namespace ElriFen.EnterpriseSolution.CVP.Export
{
    public partial class ExportPermission
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
