// SharePoint's list pages: a list's view pages (<web>/Lists/<list>/AllItems.aspx, <web>/<library>/Forms/AllItems.aspx,
// each view's URL) and forms (DispForm, EditForm, NewForm.aspx) are served from the web root's template pages
// _catalogs/pages/viewpage.aspx and form.aspx; the page's list and view come from its URL.
using System;
using System.IO;
using System.Web;
using Microsoft.SharePoint;

namespace ElriFen.Host
{
    public static class ListPages
    {
        public const string ViewTemplate = "/_catalogs/pages/viewpage.aspx";
        public const string FormTemplate = "/_catalogs/pages/form.aspx";

        /// <summary>The template for the list page at that server-relative path, or null when it is none.</summary>
        public static string TemplateFor(string path)
        {
            HttpContext http = HttpContext.Current;
            if (http == null || !path.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) || path.IndexOf("/_", StringComparison.Ordinal) >= 0)
                return null;
            SPSite site;
            try
            {
                site = new SPSite(http.Request.Url.GetLeftPart(UriPartial.Authority) + path);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            using (site)
            using (SPWeb web = site.OpenWeb())
            {
                foreach (SPList list in web.Lists)
                {
                    if (!path.StartsWith(list.RootFolder.ServerRelativeUrl + "/", StringComparison.OrdinalIgnoreCase))
                        continue;
                    foreach (SPView view in list.Views)
                        if (string.Equals(view.ServerRelativeUrl, path, StringComparison.OrdinalIgnoreCase))
                            return ViewTemplate;
                    foreach (SPForm form in list.Forms)
                        if (string.Equals(form.ServerRelativeUrl, path, StringComparison.OrdinalIgnoreCase))
                            return FormTemplate;
                }
            }
            return null;
        }
    }
}
