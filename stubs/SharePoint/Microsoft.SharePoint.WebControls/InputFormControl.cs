// Stand-in for Microsoft.SharePoint.WebControls.InputFormControl, which no registry serves:
// a labelled input row inside an InputFormSection.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(true)]
    public partial class InputFormControl : Control, INamingContainer
    {
        public string LabelText { get; set; }
        public string ExampleText { get; set; }
        public string LabelAssociatedControlId { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template_Control { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (Template_Control == null)
                return;
            TemplateContainer container = new TemplateContainer();
            Template_Control.InstantiateIn(container);
            Controls.Add(container);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            writer.Write("<tr id=\"" + ClientID + "\"><td class=\"ms-authoringcontrols\">");
            if (!string.IsNullOrEmpty(LabelText))
            {
                Control target = string.IsNullOrEmpty(LabelAssociatedControlId) ? null : FindControl(LabelAssociatedControlId);
                writer.Write(target == null ? "<label>" : "<label for=\"" + target.ClientID + "\">");
                writer.Write(HttpUtility.HtmlEncode(LabelText));
                writer.Write("</label><br/>");
            }
            RenderChildren(writer);
            if (!string.IsNullOrEmpty(ExampleText))
                writer.Write("<br/><span class=\"ms-metadata\">" + HttpUtility.HtmlEncode(ExampleText) + "</span>");
            writer.Write("</td></tr>");
        }
    }
}
