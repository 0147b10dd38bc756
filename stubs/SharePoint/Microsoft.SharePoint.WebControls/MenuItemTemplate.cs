// Stand-in for Microsoft.SharePoint.WebControls.MenuItemTemplate, which no registry serves:
// one entry of a menu: text, description, image and the client action (a URL or a script).
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class MenuItemTemplate : WebControl
    {
        public MenuItemTemplate()
            : base(HtmlTextWriterTag.Li)
        {
        }

        public MenuItemTemplate(string text)
            : this()
        {
            Text = text;
        }

        public MenuItemTemplate(string text, string imageUrl)
            : this(text)
        {
            ImageUrl = imageUrl;
        }

        public string Text { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string ClientOnClickNavigateUrl { get; set; }
        public string ClientOnClickScript { get; set; }
        public int Sequence { get; set; }

        // Asked (confirm) before the item's client script runs.
        public string ClientOnClickPostBackConfirmation { get; set; }

        // A client expression; when it is true in the browser the item is hidden.
        public string HiddenScript { get; set; }

        private IDictionary<string, string> tokens;

        public void ClientOnClickUsingPostBackEventFromControl(Control target, string argument)
        {
            ClientOnClickScript = target.Page.ClientScript.GetPostBackEventReference(target, argument);
        }

        internal void RenderWithTokens(HtmlTextWriter writer, IDictionary<string, string> values)
        {
            tokens = values;
            try
            {
                RenderControl(writer);
            }
            finally
            {
                tokens = null;
            }
        }

        private string ReplaceTokens(string text)
        {
            if (tokens == null || string.IsNullOrEmpty(text))
                return text;
            foreach (KeyValuePair<string, string> token in tokens)
                text = text.Replace("%" + token.Key + "%", token.Value);
            return text;
        }

        /// <summary>
        /// This stub writes each entry as a plain list item holding a link. SharePoint instead
        /// renders its menu items as ie:menuitem elements, which its client menu script reads to
        /// build the menu.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string href = string.IsNullOrEmpty(ClientOnClickNavigateUrl) ? "javascript:;" : ReplaceTokens(ClientOnClickNavigateUrl);
            writer.Write("<a class=\"ms-menuitem\" href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\"");
            if (!string.IsNullOrEmpty(ClientOnClickScript))
            {
                string script = ReplaceTokens(ClientOnClickScript);
                if (!string.IsNullOrEmpty(ClientOnClickPostBackConfirmation))
                    script = "if (confirm('" + HttpUtility.JavaScriptStringEncode(ClientOnClickPostBackConfirmation) + "')) { " + script + "; } return false;";
                writer.Write(" onclick=\"" + HttpUtility.HtmlAttributeEncode(script) + "\"");
            }
            writer.Write(">");
            if (!string.IsNullOrEmpty(ImageUrl))
                writer.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(ImageUrl) + "\" alt=\"\" /> ");
            writer.Write("<span class=\"ms-menuitem-text\">" + HttpUtility.HtmlEncode(Text ?? string.Empty) + "</span>");
            if (!string.IsNullOrEmpty(Description))
                writer.Write("<span class=\"ms-menuitem-description\">" + HttpUtility.HtmlEncode(Description) + "</span>");
            writer.Write("</a>");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(HiddenScript))
                EnsureID();
            base.AddAttributesToRender(writer);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            if (!string.IsNullOrEmpty(HiddenScript))
                writer.Write("<script type=\"text/javascript\">if (" + HiddenScript + ") { document.getElementById('" + ClientID + "').style.display = 'none'; }</script>");
        }
    }
}
