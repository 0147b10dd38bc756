using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// The <see cref="RequiredWarningControl"/> is the "*" in forms.
    /// </summary>
    [ToolboxData("<{0}:RequiredWarningControl runat=server />")]
    public class RequiredWarningControl : WebControl
    {
        /// <summary>
        /// Render this control to the output parameter specified.
        /// </summary>
        /// <param name="writer"> The HTML writer to write out to </param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The base output comes first and the " * " span follows it, with the tooltip and
            // validation style on the span itself.
            base.Render(writer);

            writer.AddAttribute(HtmlTextWriterAttribute.Title, RequiredWarningControlRes.RequiredWarningToolTip);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-formvalidation");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(" * ");
            writer.RenderEndTag();
        }
    }
}
