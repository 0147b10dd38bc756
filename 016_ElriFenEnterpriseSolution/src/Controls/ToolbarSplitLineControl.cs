/*
 * Renders a vertical separator as a Td containing a span, div, table and a 1px by 48px image.
 * RenderBeginTag and RenderEndTag wrap the span in the Td, so all three render calls must run
 * together.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace ElriFen.EnterpriseSolution.Controls
{
    [ToolboxData("<{0}:ToolbarSpliterControl runat=\"server\"></{0}:ToolbarSpliterControl>"),
    Designer(typeof(ContainerControlDesigner)), 
    ParseChildren(false)]
    public class ToolbarSplitLineControl : ToolbarChildControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // The Td is opened before base opens the span, and RenderEndTag closes them in reverse
            // order.
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            base.RenderBeginTag(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {

            // Unlike the button, no default class is set, so an empty CssClass is written as-is.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // These style and src attributes are queued after the Td opens, so they land on the
            // img, not the cell.
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "1px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "48px");

            writer.AddAttribute(HtmlTextWriterAttribute.Src, this.ImageUrl);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            // Closes the img's cell; the next three calls close the row, the inner table and the
            // div.
            writer.RenderEndTag();

            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            writer.RenderEndTag();
        }


    }
}
