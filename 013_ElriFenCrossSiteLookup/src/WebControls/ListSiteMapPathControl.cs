/*
 * Writes a breadcrumb into a span: first the current web's title linked to EntryPointUrl, then the
 * nodes added through AddNode, separated by " > ".
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The breadcrumb of a settings page's title area: the web at EntryPointUrl, then the steps the page adds
    /// (texts already HTML-encoded; a step without a link is the current page).
    /// </summary>
    public class ListSiteMapPathControl : WebControl
    {
        /// <summary>
        /// Not kept in view state, so the page must add its nodes on every request before
        /// rendering.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> nodes = new List<KeyValuePair<string, string>>();

        public ListSiteMapPathControl() : base(HtmlTextWriterTag.Span)
        {
        }

        public string EntryPointUrl
        {
            // An unset value reads as an empty string, which leaves out the web step.
            get { return (string)ViewState["EntryPointUrl"] ?? string.Empty; }
            set { ViewState["EntryPointUrl"] = value; }
        }

        public void AddNode(string text, string url)
        {
            nodes.Add(new KeyValuePair<string, string>(text, url));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            SPWeb web = SPContext.Current != null ? SPContext.Current.Web : null;
            if (web != null && !string.IsNullOrEmpty(EntryPointUrl))
                WriteNode(writer, HttpUtility.HtmlEncode(web.Title), EntryPointUrl, false);
            // Decides whether the first node gets a separator. With a web step and nodes A and B,
            // the output is "Title > A > B"; without the web step it is "A > B".
            bool first = web == null || string.IsNullOrEmpty(EntryPointUrl);
            foreach (KeyValuePair<string, string> node in nodes)
            {
                WriteNode(writer, node.Key, node.Value, !first);
                first = false;
            }
        }

        private static void WriteNode(HtmlTextWriter writer, string text, string url, bool separator)
        {
            if (separator)
                writer.Write(" &gt; ");
            // A node with no URL is written as plain text, with no link.
            if (string.IsNullOrEmpty(url))
            {
                writer.Write(text);
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.Write(text);
            writer.RenderEndTag();
        }
    }
}
