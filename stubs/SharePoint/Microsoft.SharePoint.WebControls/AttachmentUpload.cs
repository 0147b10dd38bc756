// Stand-in for Microsoft.SharePoint.WebControls.AttachmentUpload, which no registry serves:
// the file input of a list form that picks an attachment for the item (not shown in Display mode).
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class AttachmentUpload : FormComponent
    {
        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display)
                return;
            output.Write("<input type=\"file\" class=\"ms-fileinput\" name=\"" + UniqueID + "\" id=\"" + ClientID + "\" />");
        }
    }
}
