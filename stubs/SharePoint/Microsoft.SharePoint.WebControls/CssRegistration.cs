// Stand-in for Microsoft.SharePoint.WebControls.CssRegistration, which no registry serves:
// adds a style sheet link to the page head; bare names are SharePoint's style sheets under /_layouts.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class CssRegistration : Control
    {
        private const string ItemKey = "Microsoft.SharePoint.WebControls.CssRegistration";

        public string Name { get; set; }

        public static void Register(string name)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || string.IsNullOrEmpty(name))
                return;
            List<string> registered = context.Items[ItemKey] as List<string>;
            if (registered == null)
            {
                registered = new List<string>();
                context.Items[ItemKey] = registered;
                Page page = context.Handler as Page;
                if (page != null)
                    page.PreRenderComplete += delegate { AddLinks(page, registered); };
            }
            string url = GetUrl(name);
            if (!registered.Contains(url))
                registered.Add(url);
        }

        private static string GetUrl(string name)
        {
            if (name.StartsWith("/", StringComparison.Ordinal) || name.StartsWith("~", StringComparison.Ordinal)
                || name.IndexOf("://", StringComparison.Ordinal) >= 0)
                return name;
            // The language folder is always 1033 here, whereas SharePoint uses the folder of the
            // current site's language. The links are also added to the page head directly, without
            // a CssLink control.
            return "/_layouts/1033/styles/" + name;
        }

        private static void AddLinks(Page page, List<string> urls)
        {
            if (page.Header == null)
                return;
            foreach (string url in urls)
            {
                HtmlLink link = new HtmlLink();
                link.Href = url;
                link.Attributes["rel"] = "stylesheet";
                link.Attributes["type"] = "text/css";
                page.Header.Controls.Add(link);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Register(Name);
        }
    }
}
