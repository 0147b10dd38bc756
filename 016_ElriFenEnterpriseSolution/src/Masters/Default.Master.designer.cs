namespace ElriFen.EnterpriseSolution.Masters
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TitleContent;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder BodyContent;
    }
}
