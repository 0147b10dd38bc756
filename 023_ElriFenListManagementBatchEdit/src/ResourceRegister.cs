using System;
using System.Web.UI;
using System.Reflection;

namespace ElriFen.ListManagement.BatchEdit
{

    /// <summary>
    /// Registers the page's JavaScript files as script includes with a version suffix added to the
    /// URL.
    /// </summary>
    public class ResourceRegister
    {
        public static void RegisterProgressPageJs(Control control, string webUrl)
        {
            RegisterResource(control, webUrl, "ProgressPage.js", "ProgressPage.js");
        }

        public static void RegisterResultSummaryPageJs(Control control, String webUrl)
        {
            RegisterResource(control, webUrl, "ResultSummaryPage.js", "ResultSummaryPage.js");
        }

        private static void RegisterResource(Control control, string webUrl, string key, string resourceName)
        {
            ClientScriptManager clientScript = control.Page.ClientScript;
            // Checked by key alone, so a second call in the same request with the same key adds no
            // duplicate script tag.
            if (!control.Page.ClientScript.IsClientScriptIncludeRegistered(key))
            {
                control.Page.ClientScript.RegisterClientScriptInclude(
                    control.GetType(),
                    key,
                    MakeResourceUrl(webUrl, resourceName)
                    );
            }
        }

        private static string MakeResourceUrl(string webUrl, string resourceName)
        {
            // The result is joined to webUrl with "/", giving "webUrl/_layouts/15/..." (the path
            // started with " /", which made "webUrl/ /_layouts/15/...", a URL the browser cannot load).
            string resourcePath = string.Format("_layouts/15/{0}/{1}", ProjectGlobal.ProjectName, resourceName);

            // append file version to js url to prevent browser use the old one
            resourcePath = ElriFen.Web.UrlUtility.MakeSuffixedJavascriptUrl(resourcePath, Assembly.GetExecutingAssembly());

            return string.Format("{0}/{1}", webUrl, resourcePath);
        }
    }
}
