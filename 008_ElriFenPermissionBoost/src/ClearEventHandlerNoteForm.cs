/*
 * Offers a link to the clear-event-handlers page and a helper that sends other pages to this note
 * page. On load it wires the link to a confirmation prompt that opens ClearEventHandlerApplyForm
 * in a new window, then fills in the surrounding text and the page title. Any page can call
 * RediectToClearEventPage, which redirects here when the request carries clearevents=1.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Web;
using ElriFen.Common;
using ElriFen.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class ClearEventHandlerNoteForm : PageBase
    {
        public static readonly string PageName = "ClearEventHandlerNoteForm.aspx";
        public static readonly string ClearEvent = "clearevents";
        protected global::System.Web.UI.WebControls.Literal PreLinkLiteral;
        protected global::System.Web.UI.WebControls.HyperLink ClearEventLink;
        protected global::System.Web.UI.WebControls.Literal PostLiteral;

        protected string pageTitle;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ImplementClearEventPopup();
            SetUIText();
        }

        private void ImplementClearEventPopup()
        {
            // The apply page is addressed under the current web's _layouts folder, in the
            // project's subfolder.
            string clertEventUrl = string.Format("{0}/_layouts/{1}/{2}", Web.Url, ProjectGlobal.ProjectName, ClearEventHandlerApplyForm.PageName);
            // Doubled braces are literal braces for string.Format; the closing return false stops
            // the link from also navigating.
            string scriptFormatStr = "if(confirm('{0}')){{window.open('{1}','', 'top=100,left=200,height=480,width=640,scrollbars=yes,resizable=yes,status=yes');}}return false;";
            this.ClearEventLink.NavigateUrl = string.Format(scriptFormatStr, "Clear will take a long time. Are you sure to continue?", clertEventUrl);
            // The same script serves as both the link target and its onclick handler.
            this.ClearEventLink.Attributes["onclick"] = this.ClearEventLink.NavigateUrl;


        }

        private void SetUIText()
        {
            this.PreLinkLiteral.Text = "If you get event receiver errors when you import data, ";
            this.PostLiteral.Text = " to clear all failed event";
            this.ClearEventLink.Text = "Click here";
            this.pageTitle = "Clear all error event receivers.";
        }

        public static void RediectToClearEventPage(System.Web.UI.Page page)
        {
            if (!string.IsNullOrEmpty(page.Request.QueryString[ClearEvent]))
            {
                int clearEventInt = 0;
                // A value that is not an integer leaves 0, so only exactly 1 redirects; "yes" or
                // "2" do nothing.
                try { clearEventInt = int.Parse(page.Request.QueryString[ClearEvent]); }
                catch (Exception) { }
                if (clearEventInt == 1)
                {
                    string url = string.Format("{0}/{1}", ProjectGlobal.ProjectName, ClearEventHandlerNoteForm.PageName);
                    // The RelativeToLayoutsPage flag makes the URL relative to the layouts folder,
                    // and CheckUrl has SPUtility check it before redirecting.
                    SPUtility.Redirect(url, SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.CheckUrl, HttpContext.Current);
                }

            }
        }
    }
}
