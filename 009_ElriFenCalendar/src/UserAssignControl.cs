/*
 * A user control chooses who holds a permission: radio value "0" means the default assignment and
 * "1" means the accounts entered in a people editor. Reading UserAssign builds a fresh profile
 * from the current control state. A value assigned to it is only bound into the controls in OnLoad
 * on the first request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using System.Linq;
using ElriFen.Web;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    /// <summary>
    /// UserAssignControl
    /// </summary>
    public class UserAssignControl : System.Web.UI.UserControl
    {
        protected RadioButtonList AssignTypeRDBList;
        protected PeopleEditor SpecifyPeople;

        public PermissionProfile UserAssign
        {
            get
            {
                userAssign = new PermissionProfile();
                // Any selection other than "0", including no selection, is treated as a custom
                // assignment.
                if (this.AssignTypeRDBList.SelectedValue == "0")
                {
                    userAssign.ByDefault = true;
                }
                else
                {
                    userAssign.ByDefault = false;
                    this.SpecifyPeople.Validate();
                    // People is filled only when the editor validates; otherwise the profile is
                    // returned without it.
                    if (this.SpecifyPeople.IsValid)
                        userAssign.People = SpecifyPeople.Accounts.Cast<string>().ToList();
                }
                return userAssign;
            }
            set { userAssign = value; }
        }
        private PermissionProfile userAssign;

        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack)
            {
                BindData(userAssign);
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            string keyFoucesIn = this.ClientID + "_focusin";
            if (!this.Page.ClientScript.IsStartupScriptRegistered(keyFoucesIn))
            {
                // When the people editor gains focus, the second radio item (suffix _1) is checked
                // unless it is disabled, so typing a name switches to custom mode. Braces are
                // doubled for string.Format.
                string scriptFocus = "spbCR('#{0}_upLevelDiv').on('focusin', function(){{if(!spbCR('#{1}_1').prop('disabled')) spbCR('#{1}_1').prop('checked', true);}});";
                scriptFocus = string.Format(scriptFocus, this.SpecifyPeople.ClientID, this.AssignTypeRDBList.ClientID);
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), keyFoucesIn, scriptFocus, true);
            }

            base.OnPreRender(e);
        }

        private void BindData(PermissionProfile profile)
        {
            this.EnsureChildControls();
            // A null profile is bound like a default one. Otherwise the accounts are joined with
            // commas, so ["a", "b"] becomes "a,b".
            if (profile == null || profile.ByDefault)
            {
                this.AssignTypeRDBList.SelectedValue = "0";
            }
            else
            {
                this.AssignTypeRDBList.SelectedValue = "1";
                this.SpecifyPeople.CommaSeparatedAccounts = string.Join(",", profile.People);
            }
        }
    }
}
