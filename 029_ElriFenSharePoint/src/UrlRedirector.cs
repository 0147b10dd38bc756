/*
 * Redirects the current request to the access-denied page in the layouts folder, passing the
 * current request URL as the Source query value.
 */
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Web;

namespace ElriFen.SharePoint
{
    public static class UrlRedirector
    {
        public static void RedirectToAccessDeniedPage()
        {
            // The URL is encoded twice, so the Source value is still encoded once after a single
            // decoding.
            string siteUri = SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlKeyValueEncode(SPAlternateUrl.ContextUri.ToString()));
            string queryString = string.Format("Source={0}", siteUri);

            // RelativeToLayoutsPage resolves AccessDenied.aspx under the layouts folder, and the
            // query string is added to that page.
            SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.UseSource, HttpContext.Current, queryString);
        }
    }
}
