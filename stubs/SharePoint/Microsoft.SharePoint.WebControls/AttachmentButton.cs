// Stand-in for Microsoft.SharePoint.WebControls.AttachmentButton, which no registry serves:
// the "Attach File" link of a list form; shown when the user may edit the item.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class AttachmentButton : FormComponent
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display || List == null || !List.EnableAttachments)
                return;
            output.Write("<a id=\"" + ClientID + "\" href=\"javascript:UploadAttachment()\">");
            output.Write(HttpUtility.HtmlEncode(string.IsNullOrEmpty(Text) ? "Attach File" : Text));
            output.Write("</a>");
        }
    }
}
