namespace ElriFen.EnterpriseSolution.Masters
{
    public partial class Dojo
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder TitleContentPlaceHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContentPlaceHolder;

        protected global::System.Web.UI.WebControls.Label LogonUserLabel;

        protected global::System.Web.UI.WebControls.HyperLink SignOutHyperLink;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainLeftNavigationContentPlaceHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainWorkspaceContentPlaceHoder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder DialogContentPlaceHolder;
    }
}
