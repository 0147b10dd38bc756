// Stand-in for Microsoft.SharePoint.WebControls.SPSecurityTrimmedControl, which no registry serves:
// renders its content only when the current user has the given permissions on the context web.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class SPSecurityTrimmedControl : SPControl
    {
        private bool m_shouldRenderInitialized;
        private bool m_shouldRender;

        public SPBasePermissions Permissions { get; set; }

        protected bool ShouldRender
        {
            get
            {
                if (!m_shouldRenderInitialized)
                {
                    m_shouldRender = HasPermissions();
                    m_shouldRenderInitialized = true;
                }
                return m_shouldRender;
            }
        }

        protected virtual bool HasPermissions()
        {
            if (Permissions == SPBasePermissions.EmptyMask)
                return true;
            SPContext context = SPContext.Current;
            return context == null || context.Web == null || context.Web.DoesUserHavePermissions(Permissions);
        }

        protected override void Render(HtmlTextWriter output)
        {
            if (ShouldRender)
                RenderContents(output);
        }

        protected virtual void RenderContents(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
