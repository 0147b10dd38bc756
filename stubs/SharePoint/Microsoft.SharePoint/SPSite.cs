// Stand-in for Microsoft.SharePoint.SPSite, which no registry serves: a site collection of the in-memory farm,
// opened by URL or by id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        private readonly string requestPath;

        public SPSite(string requestUrl)
        {
            Uri uri = AbsoluteUri(requestUrl);
            SPWebApplication application = SPFarm.Local.FindWebApplication(uri);
            if (application == null)
                throw new FileNotFoundException("The Web application at " + requestUrl + " could not be found.");
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            XElement site = application.Xml.Elements("Site")
                .Where(s => IsUnder(path, SPXml.Get(s, "Url", "/")))
                .OrderByDescending(s => SPXml.Get(s, "Url", "/").Length)
                .FirstOrDefault();
            if (site == null)
                throw new FileNotFoundException("The site " + requestUrl + " could not be found in the Web application.");
            Xml = site;
            WebApplication = application;
            requestPath = path;
            // Zone is always Default when the site is opened by URL, even when the URL is another
            // zone's alternate URL; SharePoint takes the zone from the alternate access mapping
            // that the URL matched.
            Zone = SPUrlZone.Default;
        }

        public SPSite(Guid id) : this(id, SPUrlZone.Default)
        {
        }

        public SPSite(Guid id, SPUrlZone zone)
        {
            XElement site = SPFarm.Local.FindSiteElement(id);
            if (site == null)
                throw new FileNotFoundException("The site with the id " + id + " could not be found.");
            Xml = site;
            var application = new SPWebApplication(SPFarm.Local, site.Parent);
            WebApplication = new SPWebApplication(SPFarm.Local, site.Parent, application.AlternateUrls.GetResponseUrl(zone).IncomingUrl);
            Zone = zone;
        }

        internal SPSite(XElement xml, SPWebApplication application)
        {
            Xml = xml;
            WebApplication = application;
            Zone = SPUrlZone.Default;
        }

        internal XElement Xml { get; private set; }

        /// <summary>The login name of the user the site was opened for: set by the opener, else the request's user,
        /// else the farm's DefaultUser.</summary>
        internal string UserLoginName
        {
            get
            {
                if (userLoginName != null)
                    return userLoginName;
                HttpContext context = HttpContext.Current;
                if (context != null && context.User != null && context.User.Identity != null
                    && !string.IsNullOrEmpty(context.User.Identity.Name))
                    return context.User.Identity.Name;
                return SPFarm.Local.DefaultUser ?? Environment.UserName;
            }
            set { userLoginName = value; }
        }
        private string userLoginName;

        public Guid ID { get { return SPXml.GetGuid(Xml, "Id"); } }

        public SPWebApplication WebApplication { get; private set; }

        public SPUrlZone Zone { get; private set; }

        public string ServerRelativeUrl
        {
            get { return SPXml.Get(Xml, "Url", "/"); }
        }

        public string Url
        {
            get { return MakeFullUrl(ServerRelativeUrl).TrimEnd('/'); }
        }

        private SPWeb rootWeb;

        public SPWeb RootWeb
        {
            get { return rootWeb ?? (rootWeb = new SPWeb(this, Xml.Element("Web"))); }
        }

        public SPWebCollection AllWebs
        {
            get { return new SPWebCollection(this, Xml.Descendants("Web").ToList(), null); }
        }

        /// <summary>Opens the web the site was requested by (the deepest web under the request URL), else the root web.</summary>
        public SPWeb OpenWeb()
        {
            if (requestPath == null)
                return RootWeb;
            XElement web = Xml.Descendants("Web")
                .Where(w => IsUnder(requestPath, SPXml.Get(w, "Url", "/")))
                .OrderByDescending(w => SPXml.Get(w, "Url", "/").Length)
                .FirstOrDefault();
            return new SPWeb(this, web ?? Xml.Element("Web"));
        }

        /// <summary>Opens the web at a server-relative URL ("/sites/x/sub") or one relative to the site ("sub").</summary>
        public SPWeb OpenWeb(string strUrl)
        {
            return OpenWeb(strUrl, true);
        }

        public SPWeb OpenWeb(string strUrl, bool requireExactUrl)
        {
            string path = strUrl ?? string.Empty;
            if (SPXml.HttpUri(path) != null)
                path = Uri.UnescapeDataString(SPXml.HttpUri(path).AbsolutePath);
            else if (!path.StartsWith("/"))
                path = SPXml.CombineUrl(ServerRelativeUrl, path);
            path = path.TrimEnd('/');
            if (path.Length == 0)
                path = "/";
            XElement web = Xml.Descendants("Web").FirstOrDefault(w =>
                string.Equals(SPXml.Get(w, "Url", "/").TrimEnd('/'), path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            if (web == null && !requireExactUrl)
                web = Xml.Descendants("Web")
                    .Where(w => IsUnder(path, SPXml.Get(w, "Url", "/")))
                    .OrderByDescending(w => SPXml.Get(w, "Url", "/").Length)
                    .FirstOrDefault();
            if (web == null)
                return new SPWeb(this, path);
            return new SPWeb(this, web);
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            XElement web = Xml.Descendants("Web").FirstOrDefault(w => SPXml.GetGuid(w, "Id") == gWebId);
            if (web == null)
                throw new FileNotFoundException("The web with the id " + gWebId + " could not be found.");
            return new SPWeb(this, web);
        }

        /// <summary>
        /// In this stub this is only a stored value. In SharePoint it decides whether updates go
        /// through without form digest validation, for example on GET requests.
        /// </summary>
        public bool AllowUnsafeUpdates { get; set; }

        public string PortalName
        {
            get { return SPXml.Get(Xml, "PortalName", string.Empty); }
            set { Xml.SetAttributeValue("PortalName", value); }
        }

        /// <summary>The custom list templates of the site collection (ListTemplate elements of the Site element).</summary>
        public SPListTemplateCollection GetCustomListTemplates(SPWeb web)
        {
            return SPListTemplateCollection.Custom(web);
        }

        public string MakeFullUrl(string strUrl)
        {
            if (strUrl == null)
                return null;
            if (SPXml.HttpUri(strUrl) != null)
                return strUrl;
            return WebApplication.RequestUrl.TrimEnd('/') + "/" + strUrl.TrimStart('/');
        }

        /// <summary>
        /// Dispose and Close release nothing in this stub. In SharePoint they free the resources
        /// that the site object holds.
        /// </summary>
        public void Dispose()
        {
        }

        public void Close()
        {
        }

        public override string ToString()
        {
            return Url;
        }

        internal static Uri AbsoluteUri(string url)
        {
            Uri uri = SPXml.HttpUri(url);
            if (uri != null)
                return uri;
            if (HttpContext.Current != null)
                return new Uri(HttpContext.Current.Request.Url, url);
            XElement application = SPFarm.Local.Xml.Element("WebApplication");
            if (application == null)
                throw new FileNotFoundException("The Web application at " + url + " could not be found.");
            return new Uri(new Uri(SPXml.Get(application, "Url")), url);
        }

        internal static string ServerRelativePath(string url)
        {
            Uri uri = SPXml.HttpUri(url);
            if (uri != null)
                return Uri.UnescapeDataString(uri.AbsolutePath);
            return url.StartsWith("/") ? url : "/" + url;
        }

        /// <summary>Whether the server-relative path is the given one or below it.</summary>
        internal static bool IsUnder(string path, string parent)
        {
            string p = (path ?? "/").TrimEnd('/');
            string q = (parent ?? "/").TrimEnd('/');
            if (q.Length == 0)
                return true;
            return string.Equals(p, q, StringComparison.OrdinalIgnoreCase)
                || p.StartsWith(q + "/", StringComparison.OrdinalIgnoreCase);
        }
    }
}
