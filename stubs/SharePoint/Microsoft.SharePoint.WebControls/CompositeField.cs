// Stand-in for Microsoft.SharePoint.WebControls.CompositeField, which no registry serves:
// one row of a list form: the field's label, its FormField (ID "FormField") and its description.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class CompositeField : FieldMetadata
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (Controls.Count > 0)
                return;
            TemplateContainer container = new TemplateContainer();
            container.Controls.Add(Bind(new FieldLabel(), "FieldLabel"));
            container.Controls.Add(Bind(new FormField(), "FormField"));
            container.Controls.Add(Bind(new FieldDescription(), "FieldDescription"));
            Controls.Add(container);
        }

        private FieldMetadata Bind(FieldMetadata control, string id)
        {
            control.ID = id;
            control.FieldName = FieldName;
            control.ControlMode = ControlMode;
            control.ItemContext = ItemContext;
            control.RenderContext = RenderContext;
            return control;
        }

        protected override void Render(HtmlTextWriter output)
        {
            EnsureChildControls();
            if (Controls.Count == 0 || Controls[0] is TemplateContainer == false || Controls[0].Controls.Count < 3)
            {
                RenderChildren(output);
                return;
            }
            Control container = Controls[0];
            output.Write("<tr><td class=\"ms-formlabel\" valign=\"top\">");
            container.Controls[0].RenderControl(output);
            output.Write("</td><td class=\"ms-formbody\" valign=\"top\">");
            // SharePoint's CompositeField template names the row's field for the page's scripts.
            if (Field != null)
                output.Write("<!-- FieldName=\"" + HttpUtility.HtmlEncode(Field.Title) + "\" FieldInternalName=\"" + HttpUtility.HtmlEncode(Field.InternalName)
                    + "\" FieldType=\"SPField" + Field.TypeAsString + "\" -->");
            for (int i = 1; i < container.Controls.Count; i++)
                container.Controls[i].RenderControl(output);
            output.Write("</td></tr>");
        }
    }
}
