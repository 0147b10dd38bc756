using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// A page's breadcrumb: the web at EntryPointUrl, then the steps the page adds in order; a step with no
    /// url is the current page and is not a link.
    /// </summary>
    public class ListSiteMapPathControl : WebControl
    {
        private readonly List<KeyValuePair<string, string>> nodes = new List<KeyValuePair<string, string>>();

        public ListSiteMapPathControl()
            : base(HtmlTextWriterTag.Span)
        {
        }

        public string EntryPointUrl
        {
            get { return (string)ViewState["EntryPointUrl"] ?? string.Empty; }
            set { ViewState["EntryPointUrl"] = value; }
        }

        public void AddNode(string title, string url)
        {
            nodes.Add(new KeyValuePair<string, string>(title, url));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<KeyValuePair<string, string>> path = new List<KeyValuePair<string, string>>();
            SPContext context = SPContext.Current;
            if (!string.IsNullOrEmpty(EntryPointUrl) && context != null && context.Web != null)
            {
                path.Add(new KeyValuePair<string, string>(context.Web.Title, EntryPointUrl));
            }
            path.AddRange(nodes);

            for (int i = 0; i < path.Count; i++)
            {
                if (i > 0)
                {
                    writer.Write(" &gt; ");
                }
                string url = path[i].Value;
                if (string.IsNullOrEmpty(url))
                {
                    writer.Write(HttpUtility.HtmlEncode(path[i].Key));
                    continue;
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Href, url.StartsWith("~") ? ResolveUrl(url) : url);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(HttpUtility.HtmlEncode(path[i].Key));
                writer.RenderEndTag();
            }
        }
    }
}
