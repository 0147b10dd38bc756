// Stand-in for Microsoft.SharePoint.WebControls.FormToolBar, which no registry serves:
// the toolbar of a list item form; its buttons are its child controls.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class FormToolBar : FormComponent
    {
        protected override void CreateChildControls()
        {
            if (Controls.Count == 0)
                base.CreateChildControls();
        }

        protected override void Render(HtmlTextWriter output)
        {
            output.Write("<table class=\"ms-toolbar\" id=\"" + ClientID + "\" cellpadding=\"2\" cellspacing=\"0\"><tr>");
            foreach (Control button in Controls)
            {
                if (!button.Visible)
                    continue;
                output.Write("<td class=\"ms-toolbar\" nowrap=\"nowrap\">");
                button.RenderControl(output);
                output.Write("</td>");
            }
            output.Write("</tr></table>");
        }
    }
}
