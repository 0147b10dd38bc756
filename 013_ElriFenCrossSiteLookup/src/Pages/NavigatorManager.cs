using System;
using System.Web;
using Microsoft.SharePoint;

namespace ElriFen.CrossSiteLookup.Pages
{
    /// <summary>
    /// Builds a page's breadcrumb: the webs from the site collection's root down to the current one, then the
    /// nodes the page adds (texts already HTML-encoded); each node goes to the handlers of NodeAdding as (text, link).
    /// </summary>
    public class NavigatorManager
    {
        public Action<string, string> NodeAdding;

        /// <summary>A node for each web from the root web down to this one.</summary>
        public void SetRoot(SPWeb web)
        {
            if (!web.IsRootWeb && web.ParentWeb != null)
                SetRoot(web.ParentWeb);
            AddNode(HttpUtility.HtmlEncode(web.Title), web.Url);
        }

        public void AddNode(string text, string link)
        {
            if (NodeAdding != null)
                NodeAdding(text, link);
        }

        /// <summary>The last node: the current page, with no link.</summary>
        public void AddNode(string text)
        {
            AddNode(text, string.Empty);
        }
    }
}
