/*
 * Abstract base for the script web services. Its constructor applies the saved UI language to the
 * thread and to the resource classes, and resolves user, admin and license managers from the IoC
 * container. Its helpers identify the caller from a cookie and throw when the authorization or
 * license check fails. Derived services call VerifyAuthorization and VerifyLicense at the start of
 * each web method.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Web.Services;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.LicenseModule;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using Spring.Objects.Factory;

namespace ElriFen.EnterpriseSolution.Services
{
    /// <summary>
    /// Summary description for BaseWebService
    /// </summary>
    public abstract class BaseWebService : WebService
    {
        private IUser UserManager { get; set; }
        private IAdmin AdminManager { get; set; }
        protected ILicenseManager LicenseManager { get; private set; }

        protected BaseWebService()
        {
            // Same language rule as the master page, but the else branch also points both resource
            // classes at the new culture so their lookups follow it.
            var locale = LanguageManage.GetLanguage();
            if (string.IsNullOrEmpty(locale))
            {
                locale = Thread.CurrentThread.CurrentUICulture.Name;
                LanguageManage.SaveLanguage(locale);
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(locale);
                DomainResource.Culture = Thread.CurrentThread.CurrentCulture;
                Resources.UIResource.Culture = Thread.CurrentThread.CurrentCulture;
            }

            UserManager =
                IocContext.GetInstance(Server).ApplicationContext[IocParams.UserManager] as IUser;
            AdminManager =
                IocContext.GetInstance(Server).ApplicationContext[IocParams.AdminManager] as IAdmin;
            LicenseManager =
                ((IObjectFactory) IocContext.GetInstance(Server).ApplicationContext)[IocParams.LicenseManager] as
                ILicenseManager;
        }

        #region Common Members

        protected string GetCurrentUserSid()
        {
            var sid = string.Empty;
            // The cookie value is Base64 of UTF-8 text in the form domainAndUserName|webAppId. Its
            // '=' padding may be URL-encoded as %3D, which Replace restores before decoding.
            var securableSidCookie = Context.Request.Cookies["SecurableSid"];
            if (securableSidCookie != null)
            {
                var userCookieInfo =
                    System.Text.Encoding.UTF8.GetString(
                        Convert.FromBase64String(securableSidCookie.Value.Replace("%3D", "="))).Split('|');
                var domainAndUserName = userCookieInfo[0];
                var webAppId = userCookieInfo[1];
                // The Sid comes from the user manager for that name and web application; with no
                // cookie the result stays empty.
                sid = UserManager.GetSid(domainAndUserName, webAppId);
            }
            return sid;
        }

        protected void VerifyAuthorization()
        {
            // An empty Sid, whether from a missing cookie or from GetSid, counts as unauthorized.
            if (string.IsNullOrEmpty(GetCurrentUserSid()))
            {
                throw new InvalidAuthorizationException();
            }
        }

        protected void VerifyLicense()
        {
            var li = LicenseManager.GetLicenseInfo(ProjectGlobal.LicenseParameter);
            if (!li.IsValid)
            {
                throw new InvalidLicenseException(li.Message);
            }
        }

        protected bool IsDefautAdmin()
        {
            return AdminManager.GetUser(GetCurrentUserSid()).IsDefaultAdmin;
        }
        #endregion
    }
}
