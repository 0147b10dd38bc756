// Stand-in for Microsoft.SharePoint.WebControls.UserField, which no registry serves:
// the control of a person or group column: its value's names in Display mode, a PeopleEditor in New/Edit
// mode, whose resolved entries become the column's user values ("id;#name").
using System.Collections.Generic;

namespace Microsoft.SharePoint.WebControls
{
    public partial class UserField : BaseFieldControl
    {
        private PeopleEditor editor;

        private bool MultipleValues
        {
            get
            {
                SPFieldUser field = Field as SPFieldUser;
                return field != null && field.AllowMultipleValues;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            editor = null;
            if (ControlMode == SPControlMode.Display || Field == null)
                return;
            SPFieldUser field = Field as SPFieldUser;
            editor = new PeopleEditor();
            editor.ID = "UserField";
            editor.MultiSelect = MultipleValues;
            // Only the column's selection mode is used here. Its SelectionGroup is ignored, so the
            // picker is not limited to that SharePoint group as it is in SharePoint's UserField.
            editor.SelectionSet = field != null && field.SelectionMode == SPFieldUserSelectionMode.PeopleAndGroups ? "User,SecGroup,SPGroup" : "User";
            editor.AllowEmpty = !Field.Required;
            editor.CommaSeparatedAccounts = Accounts(ItemFieldValue);
            Controls.Add(editor);
        }

        public override object Value
        {
            get
            {
                if (ControlMode == SPControlMode.Display)
                    return ItemFieldValue;
                EnsureChildControls();
                if (editor == null)
                    return ItemFieldValue;
                SPFieldUserValueCollection values = new SPFieldUserValueCollection();
                foreach (PickerEntity entity in editor.ResolvedEntities)
                {
                    SPPrincipal principal = entity.EntityType == "SPGroup" ? (SPPrincipal)Web.SiteGroups[entity.Key] : Web.EnsureUser(entity.Key);
                    values.Add(new SPFieldUserValue(Web, principal.ID, principal.Name));
                }
                if (values.Count == 0)
                    return null;
                return MultipleValues ? (object)values : values[0];
            }
            set
            {
                EnsureChildControls();
                if (editor != null)
                    editor.CommaSeparatedAccounts = Accounts(value);
            }
        }

        public override void Validate()
        {
            EnsureChildControls();
            if (editor == null)
            {
                base.Validate();
                return;
            }
            editor.Validate();
            IsValid = editor.IsValid;
            ErrorMessage = editor.ErrorMessage;
        }

        // The accounts (logins, or group names) of a user column's value.
        private string Accounts(object value)
        {
            if (value == null)
                return string.Empty;
            List<SPFieldUserValue> values = value as SPFieldUserValueCollection;
            if (values == null)
            {
                SPFieldUserValue single = value as SPFieldUserValue;
                values = single != null ? new List<SPFieldUserValue> { single } : new SPFieldUserValueCollection(Web, value.ToString());
            }
            List<string> accounts = new List<string>();
            foreach (SPFieldUserValue userValue in values)
                accounts.Add(userValue.User != null ? userValue.User.LoginName : userValue.LookupValue);
            return string.Join(",", accounts);
        }
    }
}
