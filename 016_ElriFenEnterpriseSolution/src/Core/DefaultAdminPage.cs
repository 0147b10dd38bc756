/*
 * Base for pages limited to the default administrator: the constructor resolves the default-user
 * service from IocContext, and OnLoad redirects to the default URL when the session's Sid belongs
 * to anyone else.
 */
using System;

using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;

namespace ElriFen.EnterpriseSolution.Core
{
    public abstract class DefaultAdminPage : BasePage
    {
        private IDefaultUser DefaultUserManager { get; set; }
        protected DefaultAdminPage()
        {
            this.DefaultUserManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.DefaultUserManager] as IDefaultUser;
        }
        protected override void OnLoad(EventArgs e)
        {
            // When the session holds no Sid, the check is skipped.
            if (Session[SessionParams.Sid] != null && !this.DefaultUserManager.IsDefaultAdmin(Session[SessionParams.Sid].ToString()))
            {
                Response.Redirect(RedirectParms.DefaultUrl);
            }
            base.OnLoad(e);
        }
    }
}
