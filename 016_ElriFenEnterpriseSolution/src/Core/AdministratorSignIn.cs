using System;
using System.Text;
using System.Web;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using Spring.Objects.Factory;

namespace ElriFen.EnterpriseSolution.Core
{
    /// <summary>
    /// The sign-in of Default.aspx. An administrator of the site signs in with a Windows account of the farm; the
    /// default user (Configuration/Update.xml) becomes the default administrator at the first sign-in. A signed-in
    /// session holds the administrator's SID and login name (what BasePage and AuthenticationInterceptor read), and the
    /// browser gets the SecurableSid cookie, "login|token" in Base64 (what BaseWebService reads).
    /// </summary>
    public static class AdministratorSignIn
    {
        /// <summary>Signs the administrator in, or throws InVaildUserOrPwdException or NonAdminException.</summary>
        public static void SignIn(HttpContext context, string defaultUser, string loginName, string password)
        {
            IObjectFactory objects = IocContext.GetInstance(context.Server).ApplicationContext;
            var users = (IUser)objects[IocParams.UserManager];
            if (!users.IsAuthority(loginName, password))
                throw new InVaildUserOrPwdException();
            if (!string.IsNullOrEmpty(defaultUser))
                ((IDefaultUser)objects[IocParams.DefaultUserManager]).GenerateDefaultAdmin(defaultUser);
            if (!users.IsDatabaseAuthority(loginName))
                throw new NonAdminException();

            string sid = ((IADUser)objects[IocParams.ADUserManager]).GetSid(loginName);
            users.UpdateUserToken(sid);
            context.Session[SessionParams.Sid] = sid;
            context.Session[SessionParams.UserLoginName] = loginName;
            string securableSid = Convert.ToBase64String(Encoding.UTF8.GetBytes(loginName + "|" + users.GetSecurableSid(sid)));
            context.Response.Cookies.Set(new HttpCookie("SecurableSid", securableSid) { Path = "/" });
        }
    }
}
