/*
 * Renders a toolbar as a table with one row, into which each button or split-line child writes its
 * own Td. Parsing is limited to those two child types, both by ToolbarControlBuilder and by
 * AddParsedSubObject.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace ElriFen.EnterpriseSolution.Controls
{
    [ToolboxData("<{0}:ToolbarControl runat=\"server\"></{0}:ToolbarControl>"),
    Designer(typeof(ContainerControlDesigner)), 
    ControlBuilderAttribute(typeof(ToolbarControlBuilder)),
    ParseChildren(typeof(ToolbarChildControl))]
    public class ToolbarControl : WebControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Table;
            }
        }

        /// <summary>
        /// Any other parsed object, including literal text, is silently dropped rather than added
        /// as a child.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
            if(obj is ToolbarButtonControl )
            {
                base.AddParsedSubObject(obj);
            }
            else if(obj is ToolbarSplitLineControl)
            {
                base.AddParsedSubObject(obj);
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Returning false from these handlers blocks text selection and dragging within the
            // toolbar.
            writer.AddAttribute("onselectstart", "return false;");
            writer.AddAttribute("ondrag", "return false;");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "1");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            base.RenderBeginTag(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The row gets the server ID (not ClientID) as its id; children render inside it, and
            // their Td tags make them line up side by side.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ID);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            base.RenderContents(writer);
            writer.RenderEndTag();
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
        }
    }
}
