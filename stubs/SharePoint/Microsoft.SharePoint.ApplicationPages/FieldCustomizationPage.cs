// Stand-in for Microsoft.SharePoint.ApplicationPages.FieldCustomizationPage and FieldEditPage, which no registry
// serves: the pages that create a column (_layouts/FldNew.aspx?List=) and change one (_layouts/FldEdit.aspx?List=&Field=).
// The column type's editor control (FieldEditorUserControl of its fldtypes*.xml entry) is placed in
// FieldEditorSection; a custom column type's editor may add its own sections to FieldEditorNewSection; OK creates or
// updates the column through the editor's OnSaveChange; the edit page's BtnDelete deletes the column. Field editors
// reach FieldEditorNewSection and BtnDelete through reflection, as they are not public.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class FieldCustomizationPage : LayoutsPageBase
    {
        /// <summary>
        /// Only these ten built-in types are offered, plus every custom type not marked
        /// UserCreatable FALSE; SharePoint's own create-column page also offers the Calculated
        /// type, which this stub never lists.
        /// </summary>
        private static readonly string[] BuiltInTypes = { "Text", "Note", "Choice", "Number", "Currency", "DateTime", "Lookup", "Boolean", "User", "URL" };

        protected PlaceHolder FieldEditorNewSection;
        protected PlaceHolder FieldEditorSection;
        protected TextBox DisplayName;
        protected RadioButtonList FieldTypes;
        private IFieldEditor editor;

        /// <summary>The column being changed (FldEdit.aspx), or null for a new one.</summary>
        protected virtual SPField EditedField
        {
            get { return null; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SPField field = EditedField;
            string typeName;
            if (field == null)
            {
                foreach (string type in BuiltInTypes)
                    FieldTypes.Items.Add(new ListItem(SPContext.Current.Web.FieldTypeDefinitionCollection[type].TypeDisplayName, type));
                foreach (var type in SPField.CustomFieldTypes())
                {
                    string creatable;
                    if (!type.TryGetValue("UserCreatable", out creatable) || !creatable.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                        FieldTypes.Items.Add(new ListItem(type.ContainsKey("TypeDisplayName") ? type["TypeDisplayName"] : type["TypeName"], type["TypeName"]));
                }
                FieldTypes.AutoPostBack = true;
                typeName = IsPostBack ? Request.Form[FieldTypes.UniqueID] ?? BuiltInTypes[0] : BuiltInTypes[0];
                FieldTypes.SelectedValue = typeName;
            }
            else
            {
                typeName = field.TypeAsString;
                FieldTypes.Visible = false;
                if (!IsPostBack)
                    DisplayName.Text = field.Title;
            }
            string source = SPField.CustomFieldTypeProperty(typeName, "FieldEditorUserControl");
            if (!string.IsNullOrEmpty(source))
            {
                Control control = LoadControl(source);
                FieldEditorSection.Controls.Add(control);
                editor = control as IFieldEditor;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (editor != null)
                editor.InitializeWithField(EditedField);
        }

        protected void BtnOK_Click(object sender, EventArgs e)
        {
            Validate();
            if (!IsValid)
                return;
            SPList list = SPContext.Current.List;
            SPField field = EditedField;
            if (field == null)
            {
                field = list.Fields.CreateNewField(FieldTypes.SelectedValue, DisplayName.Text);
                if (editor != null)
                    editor.OnSaveChange(field, true);
                list.Fields.Add(field);
            }
            else
            {
                field.Title = DisplayName.Text;
                if (editor != null)
                    editor.OnSaveChange(field, false);
                field.Update();
            }
            Response.Redirect(SPContext.Current.Web.ServerRelativeUrl.TrimEnd('/') + "/_layouts/listedit.aspx?List=" + list.ID.ToString("B"), false);
        }
    }

    public partial class FieldEditPage : FieldCustomizationPage
    {
        protected Button BtnDelete;

        protected override SPField EditedField
        {
            get { return SPContext.Current.List.Fields.GetFieldByInternalName(Request.QueryString["Field"]); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            BtnDelete.Click += BtnDelete_Click;
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            SPList list = SPContext.Current.List;
            EditedField.Delete();
            Response.Redirect(SPContext.Current.Web.ServerRelativeUrl.TrimEnd('/') + "/_layouts/listedit.aspx?List=" + list.ID.ToString("B"), false);
        }
    }
}
