// Stand-in for Microsoft.SharePoint.WebControls.WikiFileField, which no registry serves:
// the page name of a wiki page (its file name without ".aspx"), edited in the text box "onetidIOFile".
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class WikiFileField : BaseFieldControl
    {
        public string Text
        {
            get
            {
                SPListItem item = ListItem;
                if (item == null || ItemId == 0)
                    return string.Empty;
                return Path.GetFileNameWithoutExtension(System.Convert.ToString(item["FileLeafRef"]));
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            TemplateContainer container = new TemplateContainer();
            Controls.Add(container);
            if (ControlMode == SPControlMode.Display)
            {
                container.Controls.Add(new Literal { Text = HttpUtility.HtmlEncode(Text) });
                return;
            }
            TextBox name = new TextBox();
            name.ID = "onetidIOFile";
            name.Text = Text;
            Panel panel = new Panel();
            panel.Controls.Add(name);
            container.Controls.Add(panel);
        }

        public override object Value
        {
            get
            {
                TextBox name = TemplateContainer == null ? null : TemplateContainer.FindControl("onetidIOFile") as TextBox;
                return name == null ? Text : name.Text;
            }
            set
            {
                TextBox name = TemplateContainer == null ? null : TemplateContainer.FindControl("onetidIOFile") as TextBox;
                if (name != null)
                    name.Text = System.Convert.ToString(value);
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
