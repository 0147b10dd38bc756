// Stand-in for Microsoft.SharePoint.WebControls.FormField, which no registry serves:
// hosts the field's own rendering control (SPField.FieldRenderingControl) as its first child.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class FormField : BaseFieldControl
    {
        // The field's own control; pages read it by reflection under this name.
        private BaseFieldControl m_childControl;

        private BaseFieldControl FieldControl
        {
            get
            {
                EnsureChildControls();
                return m_childControl;
            }
        }

        public override object Value
        {
            get
            {
                BaseFieldControl control = FieldControl;
                return control == null ? base.Value : control.Value;
            }
            set
            {
                BaseFieldControl control = FieldControl;
                if (control == null)
                    base.Value = value;
                else
                    control.Value = value;
            }
        }

        public override void Validate()
        {
            BaseFieldControl control = FieldControl;
            if (control == null)
            {
                base.Validate();
                return;
            }
            control.Validate();
            IsValid = control.IsValid;
            ErrorMessage = control.ErrorMessage;
        }

        public override void UpdateFieldValueInItem()
        {
            BaseFieldControl control = FieldControl;
            if (control == null)
                base.UpdateFieldValueInItem();
            else
                control.UpdateFieldValueInItem();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            m_childControl = null;
            SPField field = Field;
            if (field == null)
                return;
            BaseFieldControl control = field.FieldRenderingControl;
            if (control == null)
                return;
            control.FieldName = field.InternalName;
            control.ControlMode = ControlMode;
            control.ItemContext = ItemContext;
            control.RenderContext = RenderContext;
            Controls.Add(control);
            m_childControl = control;
        }

        protected override void Render(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
