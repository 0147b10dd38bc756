// Stand-in for Microsoft.SharePoint.WebControls.FormComponent, added for Batch Edit (023): the controls of a rendering
// template instantiated for one field (a ListFieldIterator's row, a CompositeField's template) take that field when
// they name none, and the form's control mode and item context when they set none, as SharePoint's template
// containers give them; their own controls are made then, so that the page finds them whenever it looks.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FormComponent
    {
        internal void BindTemplateControls(Control root, string fieldName)
        {
            foreach (Control child in root.Controls)
            {
                FormComponent component = child as FormComponent;
                if (component == null)
                {
                    BindTemplateControls(child, fieldName);
                    continue;
                }
                FieldMetadata field = component as FieldMetadata;
                if (field != null && field.FieldName == null)
                    field.FieldName = fieldName;
                if (component.controlMode == SPControlMode.Invalid)
                    component.controlMode = ControlMode;
                if (component.itemContext == null)
                    component.itemContext = itemContext;
                if (component.renderContext == null)
                    component.renderContext = renderContext;
                if (!component.listId.HasValue)
                    component.listId = listId;
                if (!component.itemId.HasValue)
                    component.itemId = itemId;
                component.EnsureChildControls();
            }
        }
    }
}
