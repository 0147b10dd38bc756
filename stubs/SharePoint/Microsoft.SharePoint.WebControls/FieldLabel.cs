// Stand-in for Microsoft.SharePoint.WebControls.FieldLabel, which no registry serves:
// the title of a field on a list form, marked when the field is required.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FieldLabel : FieldMetadata
    {
        protected override void Render(HtmlTextWriter output)
        {
            if (Field == null)
                return;
            output.Write("<nobr>");
            output.Write(HttpUtility.HtmlEncode(Field.Title));
            if (Field.Required && ControlMode != SPControlMode.Display)
                output.Write("<span class=\"ms-formvalidation\"> *</span>");
            output.Write("</nobr>");
        }
    }
}
