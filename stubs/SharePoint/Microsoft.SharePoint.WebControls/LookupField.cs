// Stand-in for Microsoft.SharePoint.WebControls.LookupField, which no registry serves:
// the control of a single lookup column: a drop-down ("Lookup") of the source list's items, showing the shown column.
using System;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class LookupField : BaseFieldControl
    {
        private DropDownList dropDown;

        protected override void CreateChildControls()
        {
            Controls.Clear();
            dropDown = null;
            SPFieldLookup field = Field as SPFieldLookup;
            if (ControlMode == SPControlMode.Display || field == null)
                return;
            dropDown = new DropDownList();
            dropDown.ID = "Lookup";
            if (!field.Required)
                dropDown.Items.Add(new ListItem("(None)", "0"));
            SPWeb web = field.LookupWebId == Guid.Empty || field.LookupWebId == Web.ID ? Web : Web.Site.OpenWeb(field.LookupWebId);
            SPList list = web.Lists[new Guid(field.LookupList)];
            string shown = string.IsNullOrEmpty(field.LookupField) ? "Title" : field.LookupField;
            foreach (SPListItem item in list.Items)
                dropDown.Items.Add(new ListItem(Convert.ToString(item[shown]), item.ID.ToString()));
            Controls.Add(dropDown);
            Select(ItemFieldValue);
        }

        private void Select(object value)
        {
            int id = value is SPFieldLookupValue lookup ? lookup.LookupId
                : value == null ? 0 : new SPFieldLookupValue(value.ToString()).LookupId;
            ListItem option = dropDown.Items.FindByValue(id.ToString());
            if (option != null)
                dropDown.SelectedValue = option.Value;
        }

        public override object Value
        {
            get
            {
                EnsureChildControls();
                if (dropDown == null)
                    return ItemFieldValue;
                if (dropDown.SelectedItem == null || dropDown.SelectedValue == "0")
                    return null;
                return new SPFieldLookupValue(int.Parse(dropDown.SelectedValue), dropDown.SelectedItem.Text);
            }
            set
            {
                EnsureChildControls();
                if (dropDown != null)
                    Select(value);
            }
        }
    }
}
