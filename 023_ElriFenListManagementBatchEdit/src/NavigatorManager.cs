/*
 * Builds a breadcrumb of SharePoint sites by walking from a web up to its site collection root and
 * reporting each site, root first, through the NodeAdding callback; nothing happens unless a
 * handler is attached.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace ElriFen.ListManagement.BatchEdit
{
    public class NavigatorManager
    {
        /// <summary>
        /// Counts the nodes passed to NodeAdding.
        /// </summary>
        private int index;

        /// <summary>
        /// Receives the HTML-encoded title and the URL of each node.
        /// </summary>
        public Action<String, String> NodeAdding;

        public NavigatorManager()
        {
            index = 0;
        }

        /// <summary>
        /// 加入当前站点到root的所有链接
        /// </summary>
        /// <param name="web"></param>
        public void SetRoot(SPWeb web)
        {
            if (NodeAdding != null)
            {
                if (!web.IsRootWeb)
                {
                    // Parents are visited first, inside RunWithSystemAccountPrivileges, so the
                    // current web is added after them, giving root-first order.
                    ElriFen.SharePoint.Security.SecurityUtility.RunWithSystemAccountPrivileges(web, delegateWeb =>
                    {
                        SPWeb delegateWeb2 = delegateWeb.ParentWeb;
                        if (delegateWeb2 != null)
                        {
                            SetRoot(delegateWeb2);
                        }
                    });
                    AddNode(web.Title, web.Url);
                }
                else
                {
                    // The root web reached by the walk is added as the first node, whichever
                    // site the breadcrumb was started from.
                    SPWeb curWeb = web;
                    if (curWeb.IsRootWeb)
                    {
                        AddNode(curWeb.Title, curWeb.Url);
                    }
                }
            }
        }

        /// <summary>
        /// 增加一个站点链接
        /// </summary>
        /// <param name="text"></param>
        /// <param name="link"></param>
        public void AddNode(String text, String link)
        {
            // Only the title is HTML-encoded; the link is passed on unchanged.
            text = HttpUtility.HtmlEncode(text);
            if (NodeAdding != null)
            {
                index++;
                NodeAdding(text, link);
            }
        }
    }
}
