namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class SiteWorkflowSettings
    {
        protected global::System.Web.UI.WebControls.HyperLink CreateWorkflowImageHyperLink;
        protected global::System.Web.UI.WebControls.HyperLink CreateWorkflowHyperLink;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
        protected global::System.Web.UI.WebControls.Repeater DraftRepeater;
        protected global::System.Web.UI.WebControls.Repeater modifyRepeater;
        protected global::System.Web.UI.WebControls.Repeater ReleaseRepeater;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral7;
        protected global::ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;
    }
}
