/*
 * Backs the administrators page: it lists the stored administrators, adds one by the Windows login
 * name typed in, and deletes any but the default administrator. InitResource fetches the two
 * managers from the application's IoC context and fills the captions. The button and repeater
 * handlers change the stored list, and OnPreRender rebinds the repeater afterwards, since postback
 * events run before PreRender. Each row's delete button carries the user's Id as its command
 * argument, which the delete handler reads back.
 */
using System;
using System.Web.UI.WebControls;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.ManageAdminModule
{
    /// <summary>
    /// The product's administrators (~/ManageAdminModule/ManageAdmin.aspx, for the default administrator only): the list,
    /// adding a Windows account of the farm by its login name, and deleting one that is not the default administrator.
    /// </summary>
    public partial class ManageAdmin : DefaultAdminPage
    {
        protected Literal CaptionLiteral;
        protected Literal DescriptionLiteral;
        protected Label UserNameLabel;
        protected TextBox UserNameTextBox;
        protected Button AddButton;
        protected Label MessageLabel;
        protected Literal AdminNameLiteral;
        protected Literal ActionsLiteral;
        protected Repeater AdminRepeater;

        private IAdmin AdminManager { get; set; }
        private IADUser ADUserManager { get; set; }

        protected override void InitResource()
        {
            AdminManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.AdminManager] as IAdmin;
            ADUserManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.ADUserManager] as IADUser;
            Title = Resources.UIResource.ManageAdmin_Caption;
            CaptionLiteral.Text = Resources.UIResource.ManageAdmin_Caption;
            DescriptionLiteral.Text = Resources.UIResource.ManageAdmin_Description;
            UserNameLabel.Text = Resources.UIResource.ManageAdmin_UserName;
            AddButton.Text = Resources.UIResource.ManageAdmin_Add;
            AdminNameLiteral.Text = Resources.UIResource.ManageAdmin_AdminName;
            ActionsLiteral.Text = Resources.UIResource.ManageAdmin_Actions;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Binding here, after the click and command handlers, means the list already shows an
            // add or delete made in this postback.
            AdminRepeater.DataSource = AdminManager.GetAllUser();
            AdminRepeater.DataBind();
        }

        protected void AddButton_Click(object sender, EventArgs e)
        {
            string loginName = UserNameTextBox.Text.Trim();
            // An empty entry skips the lookup, and a null or empty SID then shows the no-match
            // message.
            string sid = loginName.Length == 0 ? null : ADUserManager.GetSid(loginName);
            if (string.IsNullOrEmpty(sid))
            {
                MessageLabel.Text = Resources.UIResource.PeoplePicker_NoMatch;
                return;
            }
            // Accounts are matched by SID, so one already present is not added twice, yet the box
            // is still cleared.
            if (!AdminManager.IsUserExists(sid))
            {
                int slash = loginName.LastIndexOf('\\');
                // DisplayName is the part after the last backslash: DOMAIN\jdoe gives jdoe; with
                // no backslash, slash is -1 and the whole name is kept.
                AdminManager.AddUser(new UserProfileDTO { Id = Guid.NewGuid(), Sid = sid, Name = loginName, DisplayName = loginName.Substring(slash + 1) });
            }
            UserNameTextBox.Text = string.Empty;
        }

        protected void AdminRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var user = e.Item.DataItem as UserProfileDTO;
            if (user == null)
                return;
            ((Literal)e.Item.FindControl("NameLiteral")).Text = Server.HtmlEncode(user.Name);
            var deleteButton = (LinkButton)e.Item.FindControl("DeleteButton");
            deleteButton.CommandArgument = user.Id.ToString();
            deleteButton.Visible = !user.IsDefaultAdmin;
            deleteButton.Text = deleteButton.ToolTip = Resources.UIResource.ManageAdmin_DeleteTooltip;
            // Serializing the text makes it a quoted JavaScript string, so quotes in the resource
            // cannot break the confirm call.
            deleteButton.OnClientClick = "return confirm(" + new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(Resources.UIResource.ManageAdmin_DeleteOperationDescription) + ");";
        }

        protected void AdminRepeater_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                Guid id = new Guid((string)e.CommandArgument);
                UserProfileDTO user = AdminManager.GetAllUser().Find(u => u.Id == id);
                // The list is read again and the default administrator is checked here too, so a
                // Delete command for an unknown Id or for the default administrator changes
                // nothing, whichever row posted it.
                if (user != null && !user.IsDefaultAdmin)
                {
                    AdminManager.DeleteUser(id);
                }
            }
        }
    }
}
