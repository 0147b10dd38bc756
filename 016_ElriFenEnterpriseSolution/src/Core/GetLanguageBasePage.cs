using System;
using System.Globalization;
using System.Threading;
using System.Web.UI;
using ElriFen.EnterpriseSolution.BLL.ServerModule;

namespace ElriFen.EnterpriseSolution.Core
{
    /// <summary>
    /// A page that runs in the language the user chose on the site (LanguageManage): the thread's cultures and the
    /// site's texts follow it before the page loads.
    /// </summary>
    public class GetLanguageBasePage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            string language = LanguageManage.GetLanguage();
            if (!string.IsNullOrEmpty(language))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
                global::Resources.UIResource.Culture = Thread.CurrentThread.CurrentCulture;
            }
            base.OnInit(e);
        }
    }
}
