namespace ElriFen.EnterpriseSolution.Export
{
    public partial class ExportSharepointGroups
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
