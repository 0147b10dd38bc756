using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using Spring.Objects.Factory;

namespace ElriFen.EnterpriseSolution
{
    /// <summary>
    /// The sign-in page (~/Default.aspx), where every page sends a visitor without a session. An administrator of the
    /// site signs in with a Windows account of the farm; the account named as default user in Configuration/Update.xml
    /// becomes the default administrator at the first sign-in. A signed-in session holds the administrator's SID and
    /// login name (what BasePage reads), and the browser gets the SecurableSid cookie (what BaseWebService reads).
    /// </summary>
    public partial class Default : Page
    {
        protected TextBox UserNameTextBox;
        protected TextBox PasswordTextBox;
        protected Button SignInButton;
        protected Label MessageLabel;

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = Resources.UIResource.LoginWindow_Title;
            if (Request.QueryString["SignOut"] != null)
            {
                SignOut();
            }
            if (!IsPostBack)
            {
                SignInButton.Text = Resources.UIResource.LoginWindow_SignIn;
            }
        }

        protected void SignInButton_Click(object sender, EventArgs e)
        {
            try
            {
                AdministratorSignIn.SignIn(Context, new UpdateKernel(Server).Update.DefaultUser?.Name, UserNameTextBox.Text.Trim(), PasswordTextBox.Text);
                Response.Redirect("~/Main.aspx", false);
            }
            catch (InVaildUserOrPwdException)
            {
                MessageLabel.Text = Resources.UIResource.LoginWindow_Error_InValidUserOrPwd;
            }
            catch (NonAdminException)
            {
                MessageLabel.Text = Resources.UIResource.LoginWindow_Error_NonAdmin;
            }
        }

        private void SignOut()
        {
            Session.Abandon();
            Response.Cookies.Set(new HttpCookie("SecurableSid", string.Empty) { Path = "/", Expires = DateTime.Now.AddDays(-1) });
        }
    }
}
