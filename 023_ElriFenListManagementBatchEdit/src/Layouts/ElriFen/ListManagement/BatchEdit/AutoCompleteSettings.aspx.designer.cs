namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    public partial class AutoCompleteSettings
    {
        protected global::System.Web.UI.WebControls.Panel ListPannel;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral labFormTitle;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControl NavigatorControl;
        protected global::Microsoft.SharePoint.WebControls.UIVersionedContent NavigatorV4;
        protected global::ElriFen.SharePoint.WebControls.ListSiteMapPathControl SiteMapControl;
        protected global::Microsoft.SharePoint.WebControls.UIVersionedContent NavigatorV3;
        protected global::ElriFen.SharePoint.WebControls.SiteNavigatorControlV3 NavigatorControlV3;
    }
}
