// Stand-in for Microsoft.SharePoint.WebControls.TemplateBasedControl, which no registry serves:
// a control that renders a named rendering template (or its own template) in a TemplateContainer.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class TemplateBasedControl : SPControl, INamingContainer
    {
        private ITemplate template;
        private TemplateContainer templateContainer;

        public string TemplateName { get; set; }

        protected virtual string DefaultTemplateName
        {
            get { return null; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TemplateContainer))]
        public virtual ITemplate Template
        {
            get
            {
                if (template == null)
                    template = SPControlTemplateManager.GetTemplateByName(string.IsNullOrEmpty(TemplateName) ? DefaultTemplateName : TemplateName);
                return template;
            }
            set { template = value; }
        }

        public TemplateContainer TemplateContainer
        {
            get
            {
                EnsureChildControls();
                return templateContainer;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ITemplate current = Template;
            if (current == null)
                return;
            templateContainer = new TemplateContainer();
            current.InstantiateIn(templateContainer);
            Controls.Add(templateContainer);
        }
    }
}
