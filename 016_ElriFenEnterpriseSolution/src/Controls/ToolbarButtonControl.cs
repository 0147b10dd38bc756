/*
 * Renders one toolbar button as a table cell containing a span, which holds a div, a small table,
 * an icon image and a label. RenderBeginTag opens the Td and the span and sets default CSS
 * classes, RenderContents builds the three-part inner table, and RenderEndTag closes the span and
 * then the Td, so these three calls must run as a set. The inner cells get ids built from ClientID
 * plus "_left", "_middle" and "_right". The jQuery script registered in OnPreRender looks up those
 * ids to show or clear hover background images, unless the outer element carries a disabled
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using ElriFen.EnterpriseSolution.BLL.ServerModule;

namespace ElriFen.EnterpriseSolution.Controls
{
    [ToolboxData("<{0}:ToolbarButtonControl runat=\"server\"></{0}:ToolbarButtonControl>"),
    ParseChildren(false),
    Designer(typeof(ContainerControlDesigner))]
    public class ToolbarButtonControl:ToolbarChildControl
    {
        public string ImageCssClass
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public string RibbonId
        {
            get;
            set;
        }

        public string OnClientClick
        {
            get;
            set;
        }

        /// <summary>
        /// Applied as the cell width only when LanguageManage reports "de-DE"; for any other
        /// language it is ignored.
        /// </summary>
        public string TdStyleWidth
        {
            get;
            set;
        }

        /// <summary>
        /// When true, a disabled="true" attribute is written, which also switches off the client
        /// hover effect.
        /// </summary>
        [DefaultValue(false)]
        public bool Disabled
        {
            get;
            set;
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        /// <summary>
        /// These suffixes must match the ones the OnPreRender script appends to the id, or hovering
        /// finds no element.
        /// </summary>
        private string LeftPartId
        {
            get
            {
                return string.Format("{0}_left", this.ClientID);
            }
        }

        private string MiddlePartId
        {
            get
            {
                return string.Format("{0}_middle", this.ClientID);
            }
        }

        private string RightPartId
        {
            get
            {
                return string.Format("{0}_right", this.ClientID);
            }
        }

        /// <summary>
        /// Left empty so any markup nested inside the tag is discarded and never rendered as a
        /// child control.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Defaults are assigned here, before base.RenderBeginTag, so the class is emitted on
            // the span and RenderContents reuses both values.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                this.CssClass = "toolbarbutton";
            }
            if (string.IsNullOrEmpty(this.ImageCssClass))
            {
                this.ImageCssClass = "toolbarbuttonimg";
            }
            if(!string.IsNullOrEmpty(this.TdStyleWidth) && LanguageManage.GetLanguage()=="de-DE")
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.TdStyleWidth);
            }
            // The Td is opened before the span and is closed only in RenderEndTag, after the
            // span's end tag.
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Attributes added from here on queue up and are attached to the span that
            // base.RenderBeginTag opens.
            if (!string.IsNullOrEmpty(this.OnClientClick))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, this.OnClientClick);
            }
            if(this.Disabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, this.Disabled.ToString().ToLower());
            }
            // Added even when RibbonId is unset, so the span always gets this attribute.
            writer.AddAttribute("RibbonId", this.RibbonId);
            base.RenderBeginTag(writer);
        }

        /// <summary>
        /// Output nesting is div &gt; table &gt; tr with three cells: a 4px left cell, a middle
        /// cell holding the image and label, and a 4px right cell.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {

            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            // ClientID is passed so the client functions can find this button's three part cells.
            writer.AddAttribute("onmouseover", string.Format("toolbarButtonMouseOver('{0}')", this.ClientID));
            writer.AddAttribute("onmouseout", string.Format("toolbarButtonMouseOut('{0}')",this.ClientID));
            writer.RenderBeginTag(HtmlTextWriterTag.Table);


            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "4px");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.LeftPartId);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();


            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.MiddlePartId);
            writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "top");
            writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, "4px");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // Normally already filled in by RenderBeginTag; the check matters only if
            // RenderContents runs on its own.
            if(!string.IsNullOrEmpty(this.ImageCssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, this.ImageCssClass);
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Src, this.ImageUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            // The label div has a fixed 35px height with overflow hidden, so longer labels are
            // clipped rather than growing the toolbar.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "35px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write(this.Text);
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "4px");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.RightPartId);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderEndTag();
            // Closes the row; the next two calls close the inner table and then the outer div.
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Closes the span first, then the Td opened in RenderBeginTag, mirroring the open
            // order.
            base.RenderEndTag(writer);
            writer.RenderEndTag();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script depends on jQuery's $ being loaded on the page; mouse-over sets three
            // background images and mouse-out clears them.
            StringBuilder script = new StringBuilder();
            script.AppendLine("var toolbarButtonMouseOver = function(id) {");
            // The hover effect runs only when the element with the given id has no disabled
            // attribute.
            script.AppendLine("var disabledProperty = $(\"#\" + id).attr(\"disabled\");");
            script.AppendLine("if(disabledProperty == null || disabledProperty == \"undefined\")");
            script.AppendLine("{");
            script.AppendLine("var left = $(\"#\" + id + \"_left\");");
            script.AppendLine("var middle = $(\"#\" + id + \"_middle\");");
            script.AppendLine("var right = $(\"#\" + id + \"_right\");");
            script.AppendLine("left.css(\"background-image\", \"url(App_Themes/SiteTheme/Images/Toolbar/toolbarbuttonleft.png)\");");
            script.AppendLine("middle.css(\"background-image\", \"url(App_Themes/SiteTheme/Images/Toolbar/toolbarbuttonmiddle.png)\");");
            script.AppendLine("right.css(\"background-image\", \"url(App_Themes/SiteTheme/Images/Toolbar/toolbarbuttonright.png)\");");
            script.AppendLine("}");
            script.AppendLine("};");
            script.AppendLine(string.Empty);
            script.AppendLine("var toolbarButtonMouseOut = function(id) {");
            script.AppendLine("var disabledProperty = $(\"#\" + id).attr(\"disabled\");");
            script.AppendLine("if(disabledProperty == null || disabledProperty == \"undefined\")");
            script.AppendLine("{");
            script.AppendLine("var left = $(\"#\" + id + \"_left\");");
            script.AppendLine("var middle = $(\"#\" + id + \"_middle\");");
            script.AppendLine("var right = $(\"#\" + id + \"_right\");");
            script.AppendLine("left.css(\"background-image\", \"\");");
            script.AppendLine("middle.css(\"background-image\", \"\");");
            script.AppendLine("right.css(\"background-image\", \"\");");
            script.AppendLine("}");
            script.AppendLine("};");

            // Registration uses this type and a fixed key, so however many buttons are on a page
            // the block is emitted once, wrapped in script tags because of the final true.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "toobarbuttonscriptkey",script.ToString(),true);
        }

    }
}
