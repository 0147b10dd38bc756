/*
 * Lets the user pick which of the site's role definitions to grant on items, through a check box
 * list whose values are role names. InitializeControl must fill the list before SetData, which
 * only ticks items already present, and CollectData reads the ticks back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.PermissionBoost
{
    public partial class ItemPermissionControl : System.Web.UI.UserControl
    {
        public void InitializeControl(SPList list)
        {
            ItemRoleList.Items.Clear();

            foreach (SPRoleDefinition role in list.ParentWeb.RoleDefinitions)
            {
                // Guest-type roles are never offered, so a Guest name passed to SetData selects
                // nothing.
                if (role.Type != SPRoleType.Guest)
                {
                    ListItem li = new ListItem();
                    li.Value = role.Name;
                    li.Text = string.Format("{0} - {1}", role.Name, role.Description);
                    ItemRoleList.Items.Add(li);
                }
            }
        }

        public void SetData(List<string> roleNames)
        {
            foreach(ListItem li in ItemRoleList.Items)
            {
                // Only adds ticks; an item already selected stays selected even if its name is
                // absent.
                if (roleNames.Contains(li.Value))
                {
                    li.Selected = true;
                }
            }
        }

        public bool CollectData(List<string> roleNames)
        {
            roleNames.Clear();
            bool result = true;

            foreach(ListItem li in ItemRoleList.Items)
            {
                if (li.Selected)
                {
                    roleNames.Add(li.Value);
                }
            }

            // Choosing no role fails validation: the validator shows the message, the method
            // returns false and roleNames stays empty.
            if (roleNames.Count == 0)
            {
                result = false;
                this.ItemPermissionValidator.IsValid = false;
                this.ItemPermissionValidator.ErrorMessage = ItemPermissionControlRes.ItemPermissionValidator_ErrorMessage;
            }

            return result;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            SetUIText();
        }

        private void SetUIText()
        {
            ItemRoleTitleLabel.Text = ItemPermissionControlRes.ItemRoleTitleLabel_Text;
        }
    }
}
