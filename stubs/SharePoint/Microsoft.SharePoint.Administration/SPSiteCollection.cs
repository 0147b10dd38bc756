// Stand-in for Microsoft.SharePoint.Administration.SPSiteCollection, which no registry serves: the site collections
// of a web application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPSiteCollection : IEnumerable<SPSite>
    {
        private readonly SPWebApplication application;

        internal SPSiteCollection(SPWebApplication application)
        {
            this.application = application;
        }

        public SPWebApplication WebApplication { get { return application; } }

        public int Count { get { return application.Xml.Elements("Site").Count(); } }

        public SPSite this[int index]
        {
            get { return new SPSite(application.Xml.Elements("Site").ElementAt(index), application); }
        }

        public SPSite this[string url]
        {
            get
            {
                string path = SPSite.ServerRelativePath(url);
                XElement site = application.Xml.Elements("Site").FirstOrDefault(s =>
                    string.Equals(SPXml.Get(s, "Url", "/").TrimEnd('/'), path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                if (site == null)
                    throw new ArgumentException("No site collection at " + url);
                return new SPSite(site, application);
            }
        }

        public IEnumerator<SPSite> GetEnumerator()
        {
            return application.Xml.Elements("Site").Select(s => new SPSite(s, application)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
