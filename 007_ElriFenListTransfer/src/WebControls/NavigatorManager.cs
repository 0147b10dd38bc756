/*
 * Builds a breadcrumb of webs by raising NodeAdding once per web, from the site collection's root
 * web down to the web passed to SetRoot. The walk recurses to the parent before adding the current
 * web, which gives root-first order: for example root, then sub, then the starting sub-sub web.
 * Titles are HTML-encoded before the handler sees them. Nothing happens unless a NodeAdding
 * handler is attached.
 */
using Microsoft.SharePoint;
using System;
using Microsoft.SharePoint.Administration;
using ElriFen.ListTransfer.Common;
using System.Web;

namespace ElriFen.ListTransfer.WebControls
{
	public class NavigatorManager
	{
        private int index;
        public Action<string, string> NodeAdding;

        public NavigatorManager()
		{
            index = 0;
		}

        public void SetRoot(SPWeb web)
        {
            // The web is reopened inside the elevated delegate so its parents are read with
            // elevated rights. The using blocks dispose the new site and web.
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (var site = new SPSite(web.Url) )
                {
                    using(var elevatedWeb = site.OpenWeb())
                    {
                        SetRootEx(elevatedWeb);
                    }
                }
            });
        }

        private void SetRootEx(SPWeb web)
        {
            if (NodeAdding != null)
            {

                if (!web.IsRootWeb)
                {
                    SPWeb parent = web.ParentWeb;

                    if (parent != null)
                    {
                        SetRootEx(parent);
                    }
                    AddNode(web.Title, web.Url);
                }
                else
                {
                    // The root web reached by the walk is added as the first node, whichever
                    // site the breadcrumb was started from.
                    var webContext = web;

                    if (webContext.IsRootWeb)
                    {
                        AddNode(webContext.Title, webContext.Url);
                    }
                }
            }
        }

        public void AddNode(string text, string link)
        {
            text = HttpUtility.HtmlEncode(text);

            if (NodeAdding != null)
            {
                this.index++;
                NodeAdding(text, link);
            }
        }
    }
}
