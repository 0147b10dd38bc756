// Stand-in for Microsoft.SharePoint.WebControls.ListFieldIterator, which no registry serves:
// a CompositeField for each field of the context item that the form shows.
using System;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ListFieldIterator : FormComponent
    {
        public string ExcludeFields { get; set; }

        /// <summary>
        /// SharePoint's ListFieldIterator also leaves out fields whose ShowInNewForm,
        /// ShowInEditForm or ShowInDisplayForm setting hides them in the current mode. This stub
        /// does not check those settings.
        /// </summary>
        protected virtual bool IsFieldExcluded(SPField field)
        {
            if (field.Hidden)
                return true;
            if (field.ReadOnlyField && ControlMode != SPControlMode.Display)
                return true;
            if (!string.IsNullOrEmpty(ExcludeFields))
            {
                foreach (string name in ExcludeFields.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string trimmed = name.Trim();
                    if (trimmed.Equals(field.InternalName, StringComparison.OrdinalIgnoreCase) || trimmed.Equals(field.Title, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            SPFieldCollection fields = Fields;
            if (fields == null)
                return;
            foreach (SPField field in fields)
            {
                if (IsFieldExcluded(field))
                    continue;
                CompositeField composite = new CompositeField();
                composite.ID = "CompositeField_" + field.InternalName;
                composite.FieldName = field.InternalName;
                composite.ControlMode = ControlMode;
                composite.ItemContext = ItemContext;
                composite.RenderContext = RenderContext;
                Controls.Add(composite);
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            output.Write("<table class=\"ms-formtable\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\">");
            RenderChildren(output);
            output.Write("</table>");
        }
    }
}
