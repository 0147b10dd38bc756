// Stand-in for Microsoft.SharePoint.WebPartPages.ListFormWebPart, which no registry serves:
// the form (display, edit or new) of the context item of a list; ListName is the list's ID. In the edit and new
// forms a Save button writes the field controls' values to the item (a new item on the new form) and goes back to
// the list's default view (or the query string's Source).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class ListFormWebPart : WebPart
    {
        public string ListName { get; set; }
        public SPControlMode ControlMode { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ListFieldIterator iterator = new ListFieldIterator();
            iterator.ID = "ListFieldIterator";
            if (ControlMode != SPControlMode.Invalid)
                iterator.ControlMode = ControlMode;
            Controls.Add(iterator);
            if (iterator.ControlMode == SPControlMode.Display)
                return;
            Button save = new Button();
            save.ID = "SaveItem";
            save.Text = "Save";
            save.Click += Save;
            Controls.Add(save);
        }

        private void Save(object sender, EventArgs e)
        {
            Page.Validate();
            if (!Page.IsValid)
                return;
            SPContext context = SPContext.Current;
            SPListItem item = context.ListItem;
            bool added = item == null;
            if (added)
                item = context.List.AddItem();
            foreach (BaseFieldControl field in FieldControls(this))
            {
                if (added)
                    item[field.FieldName] = field.Value;
                else
                    field.UpdateFieldValueInItem();
            }
            item.Update();
            string source = Page.Request.QueryString["Source"];
            Page.Response.Redirect(string.IsNullOrEmpty(source) ? context.List.DefaultView.ServerRelativeUrl : source, false);
        }

        private static System.Collections.Generic.IEnumerable<BaseFieldControl> FieldControls(Control control)
        {
            foreach (Control child in control.Controls)
            {
                BaseFieldControl field = child as BaseFieldControl;
                if (field != null)
                    yield return field;
                foreach (BaseFieldControl inner in FieldControls(child))
                    yield return inner;
            }
        }
    }
}
