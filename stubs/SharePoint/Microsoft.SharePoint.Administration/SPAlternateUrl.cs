// Stand-in for Microsoft.SharePoint.Administration.SPAlternateUrl, which no registry serves: a URL of a web
// application in a zone.
using System;
using System.Web;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPAlternateUrl
    {
        internal SPAlternateUrl(string url, SPUrlZone zone)
        {
            IncomingUrl = url;
            UrlZone = zone;
        }

        public string IncomingUrl { get; private set; }

        public SPUrlZone UrlZone { get; private set; }

        public Uri Uri { get { return new Uri(IncomingUrl); } }

        /// <summary>The URL of the current request.</summary>
        public static Uri ContextUri
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Request.Url; }
        }
    }
}
