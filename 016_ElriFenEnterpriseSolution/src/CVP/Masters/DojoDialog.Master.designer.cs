namespace ElriFen.EnterpriseSolution.CVP.Masters
{
    public partial class DojoDialog
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TitleContentPlaceHolder;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContentPlaceHolder;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainWorkspaceContentPlaceHoder;
    }
}
