// Stand-in for Microsoft.SharePoint.WebControls.SPRibbon, which no registry serves:
// the page's ribbon (one per page, found by GetCurrent) with the extensions registered on it;
// it renders its available tabs and extensions as plain HTML.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Xml;
using Microsoft.Web.CommandUI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbon : Ribbon
    {
        private const string ItemKey = "Microsoft.SharePoint.WebControls.SPRibbon";
        private readonly List<KeyValuePair<string, XmlNode>> extensions = new List<KeyValuePair<string, XmlNode>>();

        public static SPRibbon GetCurrent(Page page)
        {
            if (page == null)
                return null;
            SPRibbon ribbon = page.Items[ItemKey] as SPRibbon;
            return ribbon ?? Find(page);
        }

        private static SPRibbon Find(Control control)
        {
            foreach (Control child in control.Controls)
            {
                SPRibbon ribbon = child as SPRibbon ?? Find(child);
                if (ribbon != null)
                    return ribbon;
            }
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null && Page.Items[ItemKey] == null)
                Page.Items[ItemKey] = this;
        }

        public void RegisterDataExtension(XmlNode node, string location)
        {
            extensions.Add(new KeyValuePair<string, XmlNode>(location, node));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!CommandUIVisible)
                return;
            writer.Write("<div id=\"" + ClientID + "\" class=\"ms-cui-ribbon" + (Minimized ? " ms-cui-minimized" : string.Empty) + (Enabled ? string.Empty : " ms-cui-disabled") + "\">");
            writer.Write("<ul class=\"ms-cui-tts\">");
            foreach (string tab in AvailableTabs)
            {
                if (IsTrimmed(tab))
                    continue;
                bool selected = tab == InitialTabId;
                writer.Write("<li class=\"ms-cui-tt" + (selected ? " ms-cui-tt-s" : string.Empty) + "\" id=\"" + HttpUtility.HtmlAttributeEncode(tab) + "-title\">");
                writer.Write(HttpUtility.HtmlEncode(tab));
                writer.Write("</li>");
            }
            writer.Write("</ul>");
            foreach (KeyValuePair<string, XmlNode> extension in extensions)
            {
                XmlElement element = extension.Value as XmlElement;
                string id = element == null ? null : element.GetAttribute("Id");
                if (!string.IsNullOrEmpty(id) && IsTrimmed(id))
                    continue;
                writer.Write("<div class=\"ms-cui-extension\" data-location=\"" + HttpUtility.HtmlAttributeEncode(extension.Key) + "\"");
                if (!string.IsNullOrEmpty(id))
                    writer.Write(" data-id=\"" + HttpUtility.HtmlAttributeEncode(id) + "\"");
                writer.Write("></div>");
            }
            writer.Write("</div>");
        }
    }
}
