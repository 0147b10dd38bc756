/*
 * Renders the page a user sees when a list view is unavailable, with a link to the next available
 * view and a link back to the site. OnInit reads the list ID and the all-unavailable flag from the
 * query string and loads the list's view permission setting. That setting supplies every message
 * and link caption. OnPreRender picks the heading text and hides the next-view link when no view
 * is available.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.Util;

namespace ElriFen.PermissionBoost {
    public partial class RedirectPageForm : PageBase {
        public static readonly string PageName = "RedirectPageForm.aspx";
        public static readonly string IsAllUnavailableKey = "IsNoAvail";
        public static readonly string NextAvailableViewUrlKey = "nextUrl";

        protected string pageTitle = string.Empty;
        protected string pageTitleInArea = string.Empty;
        bool isNoAvailableView = false;
        SPList list = null;
        PermissionSetting permissionSetting = null;

        #region Method

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // A missing or malformed list ID in the query string makes this throw, so the page
            // cannot load without one.
            Guid listID = new Guid(Page.Request.QueryString[ProjectGlobal.ListKey]);
            list = Web.Lists[listID];
            permissionSetting = ProjectGlobal.GetViewPermissionSetting(list);
            // A missing flag converts to false, and any text other than true or false throws.
            isNoAvailableView = Convert.ToBoolean(Page.Request.QueryString[IsAllUnavailableKey]);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            if (!isNoAvailableView) {
                string nextUrl = Request.QueryString[NextAvailableViewUrlKey];

                // Only an http or https address on the current host becomes the link target. Any
                // other value leaves NavigateUrl unset.
                if (IsLocalUrl(nextUrl))
                    NextAvailableViewLink.NavigateUrl = nextUrl;
            }

            BackToSiteLink.NavigateUrl = Web.ServerRelativeUrl;
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            if (isNoAvailableView) {
                pageTitleInArea = permissionSetting.RedirectPageSetting.AllViewUnavailableMessage;
                NextAvailableViewLink.Visible = false;
            } else {
                pageTitleInArea = permissionSetting.RedirectPageSetting.ViewUnavailableMessage;
                NextAvailableViewLink.Visible = true;
            }

            SetUIText();
        }

        /// <summary>
        /// Control characters reject the value at once. Relative values are then resolved against
        /// the request URL, so a path such as /sites/a/view.aspx passes. A value that begins with
        /// two slashes resolves to another host and fails the host comparison.
        /// </summary>
        private bool IsLocalUrl(string url) {
            if (string.IsNullOrEmpty(url))
                return false;

            foreach (char c in url) {
                if (char.IsControl(c))
                    return false;
            }

            Uri target;
            if (!Uri.TryCreate(Request.Url, url, out target))
                return false;

            return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        private void SetUIText() {
            NextAvailableViewLink.Text = permissionSetting.RedirectPageSetting.NextViewButtonMessage;
            BackToSiteLink.Text = permissionSetting.RedirectPageSetting.HomePageButtonMessage;

        }

        #endregion
    }
}
