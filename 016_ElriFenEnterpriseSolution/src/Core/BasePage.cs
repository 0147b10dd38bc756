/*
 * Base for pages that need a logged-in session. The constructor fetches the user manager from the
 * IoC application context, OnInit runs the page's InitResource, and OnLoad sends visitors with no
 * session Sid to the default URL.
 */
using System;
using System.Web.UI;
using System.Security.Permissions;
using ElriFen.EnterpriseSolution.Aop.Interceptor;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.Core
{
    public abstract class BasePage : Page
    {
        private IUser UserManager { get; set; }

        protected BasePage()
        {
            // The "as" cast leaves UserManager null if the registered object does not implement
            // IUser.
            UserManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.UserManager] as IUser;
        }

        protected override void OnInit(EventArgs e)
        {
            // InitResource runs before base.OnInit, so derived resources are set up before Init
            // handlers fire.
            InitResource();
            base.OnInit(e);
        }

        /// <summary>
        /// 検証、有効性のチェック。
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Session[SessionParams.Sid] == null || string.IsNullOrEmpty(Session[SessionParams.Sid].ToString()))
            {
                // Response.Redirect ends the response by default, so base.OnLoad, and with it the
                // page's Load handlers, does not run for sessions without a Sid.
                Response.Redirect(RedirectParms.DefaultUrl);
            }
            base.OnLoad(e);
        }


        protected abstract void InitResource();
    }
}
