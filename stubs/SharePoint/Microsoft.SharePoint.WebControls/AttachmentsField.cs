// Stand-in for Microsoft.SharePoint.WebControls.AttachmentsField, which no registry serves:
// lists the context item's attachments as links; in Edit mode each row has a delete link.
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class AttachmentsField : BaseFieldControl
    {
        protected override void CreateChildControls()
        {
            Controls.Clear();
            TemplateContainer container = new TemplateContainer();
            container.Controls.Add(new Literal { Text = "<table id=\"idAttachmentsTable\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">" });
            container.Controls.Add(new Literal { Text = RenderRows() });
            container.Controls.Add(new Literal { Text = "</table>" });
            Controls.Add(container);
        }

        private string RenderRows()
        {
            SPListItem item = ListItem;
            StringBuilder rows = new StringBuilder();
            if (item == null || ItemId == 0)
                return string.Empty;
            SPAttachmentCollection attachments = item.Attachments;
            foreach (string fileName in attachments)
            {
                string url = attachments.UrlPrefix + fileName;
                rows.Append("<tr><td class=\"ms-vb\"><a href=\"").Append(HttpUtility.HtmlAttributeEncode(url)).Append("\">");
                rows.Append(HttpUtility.HtmlEncode(fileName)).Append("</a></td>");
                if (ControlMode == SPControlMode.Edit)
                {
                    rows.Append("<td class=\"ms-propertysheet\"><a href=\"javascript:RemoveAttachmentFromServer('")
                        .Append(HttpUtility.JavaScriptStringEncode(fileName)).Append("',1)\">Delete</a></td>");
                }
                rows.Append("</tr>");
            }
            return rows.ToString();
        }

        protected override void Render(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
