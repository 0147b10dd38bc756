// Stand-in for Microsoft.SharePoint.WebControls.BaseFieldControl, which no registry serves:
// edits or shows one field of the context item: a text box in New/Edit mode, the field's HTML in Display mode.
// It reads the item's value through ItemFieldValue and writes it back with UpdateFieldValueInItem. Its text box has
// SharePoint's client id, "<InternalName>_<FieldId>_$TextField" (the posted name stays the control's UniqueID).
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class BaseFieldControl : FieldMetadata, IValidator
    {
        private bool isValid = true;
        private TextBox textBox;

        private sealed class FieldTextBox : TextBox
        {
            internal BaseFieldControl Owner;

            public override string ClientID
            {
                get
                {
                    SPField field = Owner.Field;
                    return field == null ? base.ClientID : field.InternalName + "_" + field.Id + "_$" + ID;
                }
            }
        }

        public string ErrorMessage { get; set; }

        // Accessible label of the input (its title attribute).
        public string InputFieldLabel { get; set; }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public virtual object ItemFieldValue
        {
            get
            {
                SPListItem item = ListItem;
                if (item != null && ItemId != 0 && Field != null)
                    return item[Field.InternalName];
                return Field == null ? null : Field.DefaultValue;
            }
            set
            {
                SPListItem item = ListItem;
                if (item != null && Field != null)
                    item[Field.InternalName] = value;
            }
        }

        /// <summary>The item's value as its field's value object (a lookup's SPFieldLookupValue, ...).</summary>
        public object ListItemFieldValue
        {
            get { object value = ItemFieldValue; return Field != null && value is string ? Field.GetFieldValue((string)value) : value; }
            set { ItemFieldValue = value; }
        }

        public virtual object Value
        {
            get
            {
                if (ControlMode == SPControlMode.Display)
                    return ItemFieldValue;
                EnsureChildControls();
                if (textBox == null)
                    return ItemFieldValue;
                return textBox.Text.Length == 0 ? null : textBox.Text;
            }
            set
            {
                EnsureChildControls();
                if (textBox != null)
                    textBox.Text = value == null ? string.Empty : Convert.ToString(value);
            }
        }

        public virtual void Validate()
        {
            IsValid = true;
            if (ControlMode == SPControlMode.Display || Field == null || !Field.Required)
                return;
            object value = Value;
            if (value == null || Convert.ToString(value).Trim().Length == 0)
            {
                IsValid = false;
                ErrorMessage = "You must specify a value for this required field.";
            }
        }

        public virtual void UpdateFieldValueInItem()
        {
            Validate();
            if (IsValid && ControlMode != SPControlMode.Display)
                ItemFieldValue = Value;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.Validators.Add(this);
        }

        protected override void OnUnload(EventArgs e)
        {
            if (Page != null)
                Page.Validators.Remove(this);
            base.OnUnload(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (Controls.Count > 0 || ControlMode == SPControlMode.Display || Field == null)
                return;
            // Every field type gets this one plain text box, whereas SharePoint builds the input
            // from the field's rendering template, such as a lookup's drop-down or a choice
            // field's buttons.
            textBox = new FieldTextBox { Owner = this };
            textBox.ID = "TextField";
            if (!string.IsNullOrEmpty(InputFieldLabel))
                textBox.ToolTip = InputFieldLabel;
            else if (RenderContext == null || RenderContext.FormContext.EnableInputFieldLabels)
                textBox.ToolTip = Field.Title;
            object value = ItemFieldValue;
            textBox.Text = value == null ? string.Empty : Field.GetFieldValueAsText(value);
            Controls.Add(textBox);
        }

        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display)
            {
                RenderFieldForDisplay(output);
                return;
            }
            RenderFieldForInput(output);
            if (!IsValid && !string.IsNullOrEmpty(ErrorMessage))
            {
                output.Write("<span class=\"ms-formvalidation\">");
                output.Write(HttpUtility.HtmlEncode(ErrorMessage));
                output.Write("</span>");
            }
        }

        protected virtual void RenderFieldForDisplay(HtmlTextWriter output)
        {
            object value = ItemFieldValue;
            if (Field != null && value != null)
                output.Write(Field.GetFieldValueAsHtml(value));
        }

        protected virtual void RenderFieldForInput(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
