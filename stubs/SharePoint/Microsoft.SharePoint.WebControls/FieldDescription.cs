// Stand-in for Microsoft.SharePoint.WebControls.FieldDescription, which no registry serves:
// the description of a field on a list form.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FieldDescription : FieldMetadata
    {
        protected override void Render(HtmlTextWriter output)
        {
            if (Field == null || string.IsNullOrEmpty(Field.Description) || ControlMode == SPControlMode.Display)
                return;
            output.Write("<span class=\"ms-metadata\">");
            output.Write(HttpUtility.HtmlEncode(Field.Description));
            output.Write("</span>");
        }
    }
}
