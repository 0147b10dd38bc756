// SharePoint's list pages: a list's view pages (<web>/Lists/<list>/AllItems.aspx, <web>/<library>/Forms/AllItems.aspx,
// each view's URL) and forms (DispForm, EditForm, NewForm.aspx) are served from the web root's template pages
// _catalogs/pages/viewpage.aspx and form.aspx; the page's list and view come from its URL. A page file stored in the
// farm (with its web parts) is served from _catalogs/pages/webpartpage.aspx. A list's folder URL (its root folder or a
// folder in it) goes to the list's default view, as SharePoint's does (a folder as ?RootFolder=).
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
        public const string WebPartPageTemplate = "/_catalogs/pages/webpartpage.aspx";

        /// <summary>The site collection at that server-relative path of the request's host, or null when there is none.</summary>
        private static SPSite SiteAt(HttpContext http, string path)
        {
            try
            {
                return new SPSite(http.Request.Url.GetLeftPart(UriPartial.Authority) + path);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>The default view's URL for a list folder at that server-relative path, or null when it is none.</summary>
        public static string FolderViewUrl(string path)
        {
            HttpContext http = HttpContext.Current;
            if (http == null || Path.HasExtension(path) || path.IndexOf("/_", StringComparison.Ordinal) >= 0)
                return null;
            path = path.TrimEnd('/');
            SPSite site = SiteAt(http, path);
            if (site == null)
                return null;
            using (site)
            using (SPWeb web = site.OpenWeb())
            {
                SPFolder folder = web.GetFolder(path);
                if (!folder.Exists || folder.ParentListId == Guid.Empty)
                    return null;
                SPList list = web.Lists[folder.ParentListId];
                string view = list.DefaultView.ServerRelativeUrl;
                return string.Equals(folder.ServerRelativeUrl, list.RootFolder.ServerRelativeUrl, StringComparison.OrdinalIgnoreCase)
                    ? view : view + "?RootFolder=" + HttpUtility.UrlEncode(folder.ServerRelativeUrl);
            }
        }

        /// <summary>The template for the list page at that server-relative path, or null when it is none.</summary>
        public static string TemplateFor(string path)
        {
            HttpContext http = HttpContext.Current;
            if (http == null || !path.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) || path.IndexOf("/_", StringComparison.Ordinal) >= 0)
                return null;
            SPSite site = SiteAt(http, path);
            if (site == null)
                return null;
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
                if (web.GetFile(path).Exists)
                    return WebPartPageTemplate;
            }
            return null;
        }
    }

    /// <summary>Sends a request for a list folder's URL to the list's default view.</summary>
    public class ListFolderModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.PostAuthenticateRequest += delegate
            {
                string url = ListPages.FolderViewUrl(application.Context.Request.Path);
                if (url != null)
                    application.Context.Response.Redirect(url);
            };
        }

        public void Dispose() { }
    }
}
