// Stand-in for Microsoft.SharePoint.WebControls.ListFieldIterator, added for Batch Edit (023): with a rendering
// template (TemplateName), the iterator repeats the template for each field it shows, and the controls of each row
// take that row's field (Batch Edit's forms put their SPBCompositeField in such a template).
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ListFieldIterator
    {
        protected override void MakeChildControls()
        {
            ITemplate template = string.IsNullOrEmpty(TemplateName) ? null : Template;
            if (template == null)
            {
                base.MakeChildControls();
                return;
            }
            ChildControlsCreated = true;
            Controls.Clear();
            SPFieldCollection fields = Fields;
            if (fields == null)
                return;
            foreach (SPField field in fields)
            {
                if (IsFieldExcluded(field))
                    continue;
                TemplateContainer row = new TemplateContainer();
                template.InstantiateIn(row);
                BindTemplateControls(row, field.InternalName);
                Controls.Add(row);
            }
        }
    }
}
