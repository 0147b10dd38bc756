// Stand-in for Microsoft.SharePoint.WebControls.InputFormSection, which no registry serves:
// one section of a settings page: title and description on the left, the input controls on the right.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(true)]
    public partial class InputFormSection : UserControl
    {
        public string Title { get; set; }
        public string Description { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template_Title { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template_Description { get; set; }

        // One instance, as SharePoint's: the page's code reaches the controls in it by their IDs.
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        [TemplateInstance(TemplateInstance.Single)]
        public ITemplate Template_InputFormControls { get; set; }

        private TemplateContainer titleContainer;
        private TemplateContainer descriptionContainer;
        private TemplateContainer controlsContainer;

        // The controls are made as the section is initialised, so that the page finds them from its own OnInit on.
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            titleContainer = Instantiate(Template_Title, "title");
            descriptionContainer = Instantiate(Template_Description, "description");
            controlsContainer = Instantiate(Template_InputFormControls, "controls");
        }

        private TemplateContainer Instantiate(ITemplate template, string id)
        {
            if (template == null)
                return null;
            TemplateContainer container = new TemplateContainer();
            container.ID = id;
            template.InstantiateIn(container);
            Controls.Add(container);
            return container;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            writer.Write("<tr id=\"" + ClientID + "\"><td class=\"ms-descriptiontext ms-inputformdescription\" valign=\"top\">");
            writer.Write("<h3 class=\"ms-standardheader\">");
            if (titleContainer != null)
                titleContainer.RenderControl(writer);
            else
                writer.Write(HttpUtility.HtmlEncode(Title ?? string.Empty));
            writer.Write("</h3>");
            if (descriptionContainer != null)
                descriptionContainer.RenderControl(writer);
            else
                writer.Write(HttpUtility.HtmlEncode(Description ?? string.Empty));
            writer.Write("</td><td class=\"ms-authoringcontrols ms-inputformcontrols\" valign=\"top\"><table width=\"100%\">");
            if (controlsContainer != null)
                controlsContainer.RenderControl(writer);
            writer.Write("</table></td></tr>");
        }
    }
}
