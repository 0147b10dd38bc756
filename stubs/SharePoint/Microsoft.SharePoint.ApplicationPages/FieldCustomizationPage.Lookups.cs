// Stand-in for Microsoft.SharePoint.ApplicationPages.FieldCustomizationPage (part of the lookups' area): the new column
// page opened with the column type in its query string (FldNew.aspx?List={id}&FieldTypeParam={type}, as Cross-Site
// Lookup's ConvertFromForm links to it) shows that type selected, with its editor control loaded on the first request;
// once OK has saved the column and redirected, the editor is not made ready to show again (SharePoint's page ends at
// its redirect).
using System;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class FieldCustomizationPage
    {
        protected override void OnInitComplete(EventArgs e)
        {
            base.OnInitComplete(e);
            string typeName = Request.QueryString["FieldTypeParam"];
            if (IsPostBack || EditedField != null || string.IsNullOrEmpty(typeName) || FieldTypes.Items.FindByValue(typeName) == null)
                return;
            FieldTypes.SelectedValue = typeName;
            FieldEditorSection.Controls.Clear();
            editor = null;
            string source = SPField.CustomFieldTypeProperty(typeName, "FieldEditorUserControl");
            if (!string.IsNullOrEmpty(source))
            {
                Control control = LoadControl(source);
                FieldEditorSection.Controls.Add(control);
                editor = control as IFieldEditor;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!string.IsNullOrEmpty(Response.RedirectLocation))
                FieldEditorSection.Visible = false;
            base.OnPreRender(e);
        }
    }
}
