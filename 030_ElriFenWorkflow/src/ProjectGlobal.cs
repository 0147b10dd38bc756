/*
 * Static helpers shared by the workflow project: the feature id, a localized resource manager and
 * small utilities. The utilities build a list settings URL, redirect to the access-denied page,
 * find the main placeholder on a master page, strip simple HTML elements and return a named trace
 * utility.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Workflow
{
    public partial class ProjectGlobal
    {
        public static readonly Guid FeatureId = new Guid("DE0CAC6F-747C-4E93-9D62-BEFC8A1AABB2");
        private static readonly string ProductKey = "ElriFen_WorkflowBoost";
        private static readonly string ProjectName = "ElriFen.Workflow";
        private static readonly string BuyNowUrl = "http://www.vendor.example/process-product.html";

        private class ResourceKey
        {
            public static readonly string FeatureTitle = "FeatureTitle";
        }

        #region Properties

        public static bool TempDisplay
        {
            get { return true; }
        }

        public static ElriFen.SharePoint.SPBResourceManager ResourceManager
        {
            get
            {
                // Fetches a manager on each call for the current UI culture's LCID, so the text
                // follows the thread's culture.
                uint languageID = (uint)System.Globalization.CultureInfo.CurrentUICulture.LCID;
                return ElriFen.SharePoint.SPBResourceManager.GetManager(ProjectName, languageID);
            }
        }

        #endregion


        internal static string GetListSettingPageUrl(SPList list)
        {
            // A root web's "/" becomes empty so the URL does not start with "//". For example,
            // "/sites/a" gives "/sites/a/_layouts/listedit.aspx?List=…" and the root web gives
            // "/_layouts/listedit.aspx?List=…".
            string parentWeb = list.ParentWeb.ServerRelativeUrl;
            if (parentWeb.Equals("/"))
            {
                parentWeb = string.Empty;
            }

            return String.Format("{0}/_layouts/listedit.aspx?List={1}", parentWeb, SPHttpUtility.UrlEncodeFilenameForHttpHeader(list.ID.ToString()));
        }

        public static void RedirectToAccessDeniedPage()
        {
            // The current URL is key-value encoded twice before being passed as the Source
            // parameter.
            string url = SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlKeyValueEncode(SPAlternateUrl.ContextUri.ToString()));
            SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.UseSource | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current, string.Format("Source={0}", url));
        }

        public static System.Web.UI.Control FindMainPlaceHolder(System.Web.UI.MasterPage master)
        {
            return master.FindControl("PlaceHolderMain");
        }

        public static string RemoveFullHtmlTag(string richtext)
        {
            // The closing tag must repeat the name captured in group 1, and the content may hold
            // no angle brackets. So one pass replaces only innermost elements with their text:
            // "<p><b>x</b></p>" becomes "<p>x</p>".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"<([^<>]*)(\s*[^<>])*>(?:([^<>]*))<\/\1>");
            return regex.Replace(richtext, m => m.Groups[3].Value);
        }

        public static ElriFen.SharePoint.Logging.TraceUtility GetTraceUtility()
        {
            return ElriFen.SharePoint.Logging.TraceUtility.GetInstance("ElriFen.WorkflowBoost");
        }
    }
}
