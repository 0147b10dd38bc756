/*
 * Master page that applies the user's saved UI language to the request thread and shows the
 * logged-on user's name and the sign-out text from localized resources. OnInit resolves the admin
 * manager from the IoC container. Page_Load and IsDefaultAdmin both rely on that manager and on
 * the session's Sid entry.
 */
#region

using System;
using System.Globalization;
using System.Threading;
using System.Web.UI;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using Spring.Objects.Factory;

#endregion

namespace ElriFen.EnterpriseSolution.Masters
{
    public partial class Dojo : MasterPage
    {
        private string _userLocale = "en-us";

        public string UserLocale
        {
            get { return _userLocale; }
            set { _userLocale = value; }
        }

        private IAdmin AdminManager { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var locale = LanguageManage.GetLanguage();
            // With no saved language, the thread's current UI culture name is saved and the thread
            // cultures are left unchanged.
            if (string.IsNullOrEmpty(locale))
            {
                locale = Thread.CurrentThread.CurrentUICulture.Name;
                LanguageManage.SaveLanguage(locale);
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
                // CreateSpecificCulture makes a neutral name such as en still set a specific
                // culture such as en-US for number and date formatting.
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(locale);
            }
            UserLocale = locale;
            if (Session[SessionParams.Sid] != null)
            {
                LogonUserLabel.Text = string.Format(Resources.UIResource.Main_LogonUser,
                                                   AdminManager.CurrentUserName(Session[SessionParams.Sid].ToString()));
            }
            SignOutHyperLink.Text = Resources.UIResource.Main_SignOut;
            Page.Header.DataBind();
        }

        protected override void OnInit(EventArgs e)
        {
            // Resolved before base.OnInit, so the manager is in place when Page_Load runs. A
            // missing or differently typed object leaves it null through the as cast.
            AdminManager =
                IocContext.GetInstance(Page.Server).ApplicationContext[IocParams.AdminManager] as
                IAdmin;
            base.OnInit(e);
        }

        public bool IsDefaultAdmin()
        {
            // Assumes a Sid in the session; with none, ToString on the null entry throws.
            var user = AdminManager.GetUser(Session[SessionParams.Sid].ToString());
            return user.IsDefaultAdmin;
        }
    }
}
