// Stand-in for Microsoft.SharePoint.WebControls.CompositeField, added for Batch Edit (023): the controls of the
// composite's own rendering template (TemplateName) take its field, control mode and item context before they join
// the page (controls added late run their page events at once).
namespace Microsoft.SharePoint.WebControls
{
    public partial class CompositeField
    {
        protected override void MakeChildControls()
        {
            System.Web.UI.ITemplate template = string.IsNullOrEmpty(TemplateName) ? null : Template;
            if (template == null)
            {
                base.MakeChildControls();
                return;
            }
            ChildControlsCreated = true;
            Controls.Clear();
            TemplateContainer container = new TemplateContainer();
            template.InstantiateIn(container);
            BindTemplateControls(container, FieldName);
            Controls.Add(container);
        }
    }
}
