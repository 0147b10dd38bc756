/*
 * Renders a breadcrumb trail of links separated by a greater-than sign. Items appear in the order
 * they are appended. The web and list helpers build the chain from the root web down by recursing
 * to each parent before appending the current web.
 */
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.Web.UI;
using ElriFen.SharePoint.Security;

namespace ElriFen.Common.UI
{
    public class SiteNavigatorControl : Panel
    {
        public SiteNavigatorControl()
        {
            this.Direction = ContentDirection.LeftToRight;
        }

        /// <summary>
        /// Append the hyperlink to the SiteNavigator control.
        /// If the NavigateUrl of the HyperLink is null, just display text.
        /// </summary>
        public void AppendNavigatorItem(HyperLink link)
        {
            // The separator goes before every item except the first, so n items produce n-1
            // separators.
            if (this.Controls.Count > 0)
            {
                Label gtLabel = new Label();
                gtLabel.Text = " &gt; ";
                this.Controls.Add(gtLabel);
            }
            if (!string.IsNullOrEmpty(link.NavigateUrl))
            {
                link.CssClass = "ms-sitemapdirectional";
                // Link text is HTML-encoded in both branches, and a link without a URL becomes a
                // plain label.
                link.Text = HttpUtility.HtmlEncode(link.Text);
                this.Controls.Add(link);
            }
            else
            {
                Label spanText = new Label();
                spanText.Text = HttpUtility.HtmlEncode(link.Text);
                this.Controls.Add(spanText);
            }
        }

        /// <summary>
        /// Append the LinkButton to the SiteNavigator.
        /// </summary>
        public void AppendNavigatorItem(LinkButton linkButton)
        {
            if (this.Controls.Count > 0)
            {
                Label gtLabel = new Label();
                gtLabel.Text = " &gt; ";
                this.Controls.Add(gtLabel);
            }
            // The LinkButton's text is added as it is given.
            linkButton.CssClass = "ms-sitemapdirectional";
            this.Controls.Add(linkButton);
        }

        /// <summary>
        /// Dynamic to Append a Navigator to site.
        /// </summary>
        public void AppendNavigatorItem(string text, string url)
        {
            HyperLink link = new HyperLink();
            link.Text = text;
            link.NavigateUrl = url;
            AppendNavigatorItem(link);
        }

        /// <summary>
        /// Append current site navigator into the switch Navigator control.
        /// </summary>
        public void AppendWebNavigatorItem(SPWeb web)
        {
            // Parent webs are reached with elevated privileges, and the recursion appends them
            // before this web, so for Root, Team and Sub the trail reads Root > Team > Sub.
            SecurityUtility.RunWithElevatedPrivileges(web, delegate(SPWeb delegateWeb)
            {
                if (delegateWeb.ParentWeb != null)
                {
                    AppendWebNavigatorItem(delegateWeb.ParentWeb);
                }
            });

            AppendNavigatorItem(web.Title, web.Url);
        }

        public void AppendListNavigatorItem(SPList list)
        {
            AppendWebNavigatorItem(list.ParentWeb);
            // The list entry links to the list's default view and follows the full chain of webs.
            AppendNavigatorItem(list.Title, list.DefaultViewUrl);
        }
    }
}
