// Stand-in for Microsoft.SharePoint.WebControls.ScriptLink, which no registry serves:
// adds a script include to the page; bare names are SharePoint's scripts under /_layouts. Without a Name (the master
// page's), it includes the scripts of the active features' ScriptLink custom actions (ScriptSrc), and writes where it
// stands the page context (_spPageContextInfo) and the includes of SharePoint's client library (the host's stand-in
// files under /_layouts).
using System;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ScriptLink : Control
    {
        public string Name { get; set; }
        public bool Localizable { get; set; }
        public bool LoadAfterUI { get; set; }

        public static void Register(Page page, string name, bool localizable)
        {
            Register(page, name, localizable, false);
        }

        public static void Register(Page page, string name, bool localizable, bool defer)
        {
            if (page == null || string.IsNullOrEmpty(name))
                return;
            string url = GetUrl(name, localizable);
            page.ClientScript.RegisterClientScriptInclude(typeof(ScriptLink), url, url);
        }

        public static void RegisterScriptAfterUI(Page page, string name, bool defer)
        {
            RegisterScriptAfterUI(page, name, false, defer);
        }

        public static void RegisterScriptAfterUI(Page page, string name, bool localizable, bool defer)
        {
            if (page == null || string.IsNullOrEmpty(name))
                return;
            string url = GetUrl(name, localizable);
            page.ClientScript.RegisterStartupScript(typeof(ScriptLink), url,
                "<script type=\"text/javascript\" src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) + "\"></script>", false);
        }

        internal static string GetUrl(string name, bool localizable)
        {
            if (name.StartsWith("/", StringComparison.Ordinal) || name.StartsWith("~", StringComparison.Ordinal)
                || name.IndexOf("://", StringComparison.Ordinal) >= 0)
                return name;
            return localizable ? "/_layouts/1033/" + name : "/_layouts/" + name;
        }

        // SharePoint's client library, as its masters load it (core.js is localizable: /_layouts/1033/core.js).
        private static readonly string[] Library = { "/_layouts/1033/core.js", "/_layouts/SP.Core.js", "/_layouts/SP.Runtime.js",
            "/_layouts/sp.ui.dialog.js", "/_layouts/SP.js", "/_layouts/CUI.js", "/_layouts/SP.Ribbon.js" };

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Name))
                return;
            SPContext context = SPContext.Current;
            if (context != null)
            {
                SPList list = null;
                try
                {
                    list = context.List;
                }
                catch (Exception)
                {
                }
                writer.Write("<script type=\"text/javascript\">var _spPageContextInfo = {"
                    + "webServerRelativeUrl: \"" + HttpUtility.JavaScriptStringEncode(context.Web.ServerRelativeUrl) + "\", "
                    + "webAbsoluteUrl: \"" + HttpUtility.JavaScriptStringEncode(context.Web.Url) + "\", "
                    + "siteServerRelativeUrl: \"" + HttpUtility.JavaScriptStringEncode(context.Site.ServerRelativeUrl) + "\", "
                    + "siteAbsoluteUrl: \"" + HttpUtility.JavaScriptStringEncode(context.Site.Url) + "\", "
                    + (list == null ? string.Empty : "pageListId: \"" + list.ID.ToString("B") + "\", listBaseTemplate: " + (int)list.BaseTemplate + ", ")
                    + (list == null || context.ItemId <= 0 ? string.Empty : "pageItemId: " + context.ItemId + ", ")
                    + "userId: " + context.Web.CurrentUser.ID + "};</script>");
            }
            foreach (string url in Library)
                writer.Write("<script type=\"text/javascript\" src=\"" + url + "\"></script>");
        }

        // The features' scripts come before those that the page's controls register (from their OnInit on: the
        // master's head is initialised before the page's controls), as SharePoint's master page has them in its head.
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (string.IsNullOrEmpty(Name) && SPContext.Current != null)
            {
                foreach (XElement action in FeatureElements.CustomActions(SPContext.Current.Web, SPContext.Current.List, "ScriptLink", null))
                    Register(Page, (string)action.Attribute("ScriptSrc"), false);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (string.IsNullOrEmpty(Name))
                return;
            if (LoadAfterUI)
                RegisterScriptAfterUI(Page, Name, Localizable, false);
            else
                Register(Page, Name, Localizable, false);
        }
    }
}
