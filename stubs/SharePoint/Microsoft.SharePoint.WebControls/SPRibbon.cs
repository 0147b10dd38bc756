// Stand-in for Microsoft.SharePoint.WebControls.SPRibbon, which no registry serves:
// the page's ribbon (one per page, found by GetCurrent) with the extensions registered on it;
// it renders its available tabs and extensions as plain HTML (their buttons as buttons, with the CommandAction and
// EnabledScript of their command's CommandUIHandler, which SP.Ribbon.js runs), and takes the ribbon extensions of the
// active features' custom actions too.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Web.CommandUI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbon : Ribbon
    {
        private const string ItemKey = "Microsoft.SharePoint.WebControls.SPRibbon";
        private readonly List<KeyValuePair<string, XmlNode>> extensions = new List<KeyValuePair<string, XmlNode>>();
        private readonly Dictionary<string, string> handlers = new Dictionary<string, string>();
        private readonly Dictionary<string, string> enabledScripts = new Dictionary<string, string>();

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
                writer.Write(">");
                if (element != null)
                    RenderButtons(element, writer);
                writer.Write("</div>");
            }
            writer.Write("</div>");
        }

        // The extension's buttons as plain buttons: the label, the command and, when a custom action gives them, the
        // command's script and enabled check.
        private void RenderButtons(XmlElement element, HtmlTextWriter writer)
        {
            List<XmlElement> buttons = new List<XmlElement>();
            if (element.LocalName == "Button")
                buttons.Add(element);
            foreach (XmlNode node in element.GetElementsByTagName("Button"))
                buttons.Add((XmlElement)node);
            foreach (XmlElement button in buttons)
            {
                string command = button.GetAttribute("Command");
                string script;
                writer.Write("<button type=\"button\" id=\"" + HttpUtility.HtmlAttributeEncode(button.GetAttribute("Id")) + "\"");
                if (handlers.TryGetValue(command, out script))
                    writer.Write(" data-action=\"" + HttpUtility.HtmlAttributeEncode(script) + "\"");
                if (enabledScripts.TryGetValue(command, out script) && !string.IsNullOrEmpty(script))
                    writer.Write(" data-enabled=\"" + HttpUtility.HtmlAttributeEncode(script) + "\"");
                writer.Write(" data-command=\"" + HttpUtility.HtmlAttributeEncode(command) + "\">" + HttpUtility.HtmlEncode(button.GetAttribute("LabelText")) + "</button>");
            }
        }

        // The CommandUIExtensions of the active features' ribbon custom actions (Location CommandUI.Ribbon...) that
        // apply to the context list: their definitions are registered like those of code, their handlers kept.
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SPContext context = SPContext.Current;
            if (context == null)
                return;
            foreach (XElement action in FeatureElements.Active(context.Web, "CustomAction"))
            {
                string location = (string)action.Attribute("Location") ?? string.Empty;
                if (!location.StartsWith("CommandUI.Ribbon", StringComparison.OrdinalIgnoreCase) || !FeatureElements.Registered(action, context.List))
                    continue;
                foreach (XElement part in action.Descendants())
                {
                    if (part.Name.LocalName == "CommandUIDefinition" && part.Elements().Any())
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(part.Elements().First().ToString());
                        RegisterDataExtension(document.DocumentElement, (string)part.Attribute("Location"));
                    }
                    else if (part.Name.LocalName == "CommandUIHandler")
                    {
                        handlers[(string)part.Attribute("Command") ?? string.Empty] = (string)part.Attribute("CommandAction");
                        enabledScripts[(string)part.Attribute("Command") ?? string.Empty] = (string)part.Attribute("EnabledScript");
                    }
                }
            }
        }
    }
}
