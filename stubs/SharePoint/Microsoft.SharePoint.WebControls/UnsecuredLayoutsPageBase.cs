// Stand-in for Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase, which no registry serves:
// the base of _layouts pages that anyone may open; it gives the page the request's site and web.
using System;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class UnsecuredLayoutsPageBase : Page
    {
        public SPWeb Web
        {
            get { return SPContext.Current == null ? null : SPContext.Current.Web; }
        }

        public SPSite Site
        {
            get { return SPContext.Current == null ? null : SPContext.Current.Site; }
        }

        protected virtual bool AllowAnonymousAccess
        {
            get { return true; }
        }

        // The page is open in a dialog (query string IsDlg=1).
        protected bool IsDialogMode
        {
            get { return Request.QueryString["IsDlg"] == "1"; }
        }

        // Text of a SharePoint resource (the web root's App_GlobalResources/wss.resx), formatted with the values.
        protected string GetResourceString(string name, params object[] values)
        {
            string text = HttpContext.GetGlobalResourceObject("wss", name) as string;
            if (text == null)
                return name;
            return values == null || values.Length == 0 ? text : string.Format(text, values);
        }

        protected void RedirectToAccessDenied()
        {
            string source = HttpUtility.UrlEncode(Request.RawUrl);
            Response.Redirect(Web.ServerRelativeUrl.TrimEnd('/') + "/_layouts/AccessDenied.aspx?Source=" + source);
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (Web == null)
                throw new SPException("The page was not opened inside a SharePoint site.");
            if (!AllowAnonymousAccess && Web != null && Web.CurrentUser == null)
                RedirectToAccessDenied();
        }
    }
}
