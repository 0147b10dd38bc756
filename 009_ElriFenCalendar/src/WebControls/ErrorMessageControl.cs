/*
 * Renders an error block that starts hidden: a div holding a warning icon and a coloured span of
 * text, with the control's client ID as its id. Text and Color persist across postbacks in view
 * state. Color falls back to red when it has never been set. Because RenderControl is overridden
 * to call Render whatever Visible says, the div is always in the markup. Visible only switches its
 * CSS display between block and none, so client script can find the div by id and show it.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar.WebControls
{
    [ToolboxData("<{0}:ErrorMessageControl runat=server></{0}:ErrorMessageControl>")]
    [DefaultProperty("Text")]
    public class ErrorMessageControl : WebControl
    {
        private static readonly string DefaultColor = "red";

        // ErrorMessageControl constructor
        public ErrorMessageControl()
        {
            // Hidden by default; set Visible to true before rendering to have the div display as a
            // block.
            this.Visible = false;
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public string Text
        {
            get
            {
                string s = (string)ViewState["Text"];
                // An unset Text reads as an empty string rather than null.
                return (s == null) ? String.Empty : s;
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public string Color
        {
            get
            {
                object c = ViewState["Color"];
                return ((c == null) ? DefaultColor : (string)c);
            }
            set
            {
                ViewState["Color"] = value;
            }
        }

        public override void RenderControl(HtmlTextWriter writer)
        {
            // Rendered even when not visible, so the div is written with display none.
            Render(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "padding: 2px 0px 2px 0px; margin-bottom: 3px;");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, this.Visible == true ? "block" : "none");   
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute(HtmlTextWriterAttribute.Style, "vertical-align: middle; height: 16px; width: 16px; border-width: 0px; padding: 1px 1px 1px 1px;");
            writer.AddAttribute(HtmlTextWriterAttribute.Src, "/_layouts/15/images/ElriFen.Calendar/warning.png");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();//Img

            // Attributes queued on the writer apply to the next tag opened, so the colour is
            // queued only after the img is closed and lands on the span alone.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, Color);

            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(Text);
            writer.RenderEndTag();//Span

            writer.RenderEndTag();//Div
        }
    }
}
