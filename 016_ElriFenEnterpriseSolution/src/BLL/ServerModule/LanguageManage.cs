using System;
using System.Linq;
using System.Web;

namespace ElriFen.EnterpriseSolution.BLL.ServerModule
{
    /// <summary>
    /// The interface language the user chose on the site: kept in a cookie of the browser, so that pages and services
    /// of later requests show the same language.
    /// </summary>
    public static class LanguageManage
    {
        public const string CookieName = "PermissionManagerLanguage";

        /// <summary>The chosen culture name (for example "de-DE"), or null when none is chosen or there is no request.</summary>
        public static string GetLanguage()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return null;
            HttpCookie chosen = context.Response.Cookies.AllKeys.Contains(CookieName) ? context.Response.Cookies[CookieName] : null;
            if (chosen == null)
                chosen = context.Request.Cookies[CookieName];
            return chosen == null || string.IsNullOrEmpty(chosen.Value) ? null : chosen.Value;
        }

        public static void SaveLanguage(string language)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return;
            context.Response.Cookies.Set(new HttpCookie(CookieName, language) { Expires = DateTime.Now.AddYears(1), Path = "/" });
        }
    }
}
