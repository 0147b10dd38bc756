// Stand-in for Microsoft.SharePoint.SPWebCollection, which no registry serves: the sub webs of a web, or all webs of
// a site collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPWebCollection : SPBaseCollection
    {
        private readonly SPSite site;
        private readonly List<XElement> webs;
        private readonly SPWeb parent;

        internal SPWebCollection(SPSite site, List<XElement> webs, SPWeb parent)
        {
            this.site = site;
            this.webs = webs;
            this.parent = parent;
        }

        public override int Count { get { return webs.Count; } }

        public SPWeb this[int index] { get { return new SPWeb(site, webs[index]); } }

        public SPWeb this[Guid id]
        {
            get
            {
                XElement web = webs.FirstOrDefault(w => SPXml.GetGuid(w, "Id") == id);
                if (web == null)
                    throw new System.IO.FileNotFoundException("The web with the id " + id + " could not be found.");
                return new SPWeb(site, web);
            }
        }

        /// <summary>A web by its URL relative to the parent web (sub webs) or to the site collection (all webs).</summary>
        public SPWeb this[string name]
        {
            get
            {
                string baseUrl = parent != null ? parent.ServerRelativeUrl : site.ServerRelativeUrl;
                string url = name.StartsWith("/") ? name : SPXml.CombineUrl(baseUrl, name);
                XElement web = webs.FirstOrDefault(w =>
                    string.Equals(SPXml.Get(w, "Url", "/").TrimEnd('/'), url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                return web == null ? new SPWeb(site, url) : new SPWeb(site, web);
            }
        }

        public string[] Names
        {
            get { return webs.Select(w => new SPWeb(site, w).Name).ToArray(); }
        }

        public override IEnumerator GetEnumerator()
        {
            return webs.Select(w => new SPWeb(site, w)).ToList().GetEnumerator();
        }
    }
}
