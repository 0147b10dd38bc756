using ElriFen.SharePoint.Security;
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// SharePoint ListViewTitle style Navigator.
    /// </summary>
    public class SiteNavigatorControl : Panel
    {
        /// <summary>
        /// Initialize SiteNavigatorControl instance.
        /// </summary>
        public SiteNavigatorControl()
            :base()
        {
            this.Direction = ContentDirection.LeftToRight;
        }

        /// <summary>
        /// The separator put between two items.
        /// </summary>
        protected virtual Label CreateArrow()
        {
            Label splitter = new Label(); // leave space around '>'
            splitter.Text = " &gt; ";
            return splitter;
        }

        /// <summary>
        /// Append HyperLink item to navigator.
        /// </summary>
        public void AppendNavigatorItem(HyperLink link)
        {
            if (this.Controls.Count > 0)
            {
                // A separator is added only once an item already exists, so the first item never
                // gets a leading " > ".
                this.Controls.Add(CreateArrow());
            }

            // An item with no URL is shown as plain text. Only its Text is copied; the link's
            // other settings are dropped.
            if (!String.IsNullOrEmpty(link.NavigateUrl))
            {
                link.CssClass = "ms-sitemapdirectional"; // SharePoint classes
                this.Controls.Add(link);
            }
            else
            {
                Label label = new Label();
                label.Text = link.Text;
                this.Controls.Add(label);
            }
        }

        /// <summary>
        /// Append LinkButton item to navigator.
        /// </summary>
        public void AppendNavigatorItem(LinkButton linkButton)
        {
            if (this.Controls.Count > 0)
            {
                this.Controls.Add(CreateArrow());
            }

            linkButton.CssClass = "ms-sitemapdirectional"; // SharePoint classes
            this.Controls.Add(linkButton);
        }

        /// <summary>
        /// Append item to navigator.
        /// </summary>
        public void AppendNavigatorItem(string text, string url)
        {
            HyperLink link = new HyperLink();
            link.Text = text;
            link.NavigateUrl = url;

            this.AppendNavigatorItem(link);
        }

        /// <summary>
        /// Append web to navigator.
        /// </summary>
        public void AppendWebNavigatorItem(SPWeb web)
        {
            // The parent chain is walked with elevated rights, so ancestors the current user
            // cannot read are still listed.
            SecurityUtility.RunWithElevatedPrivileges(web, delegate(SPWeb delegateWeb)
            {
                if (delegateWeb.ParentWeb != null)
                {
                    // The recursion adds the root first, so the breadcrumb reads from the root
                    // down to this web.
                    AppendWebNavigatorItem(delegateWeb.ParentWeb);
                }
            });

            // This web is appended after its ancestors, with the caller's web object rather than
            // the elevated one; an item's text goes into the page as markup, so the title is encoded.
            AppendNavigatorItem(SPHttpUtility.HtmlEncode(web.Title), web.Url);
        }

        /// <summary>
        /// Append list to navigator.
        /// </summary>
        public void AppendListNavigatorItem(SPList list)
        {
            // The list's web chain goes in first, then the list is linked to its default view.
            this.AppendWebNavigatorItem(list.ParentWeb);
            this.AppendNavigatorItem(SPHttpUtility.HtmlEncode(list.Title), list.DefaultViewUrl);
        }
    }
}
