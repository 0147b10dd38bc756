// Stand-in for Microsoft.SharePoint.Administration.SPAlternateUrlCollection, which no registry serves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPAlternateUrlCollection : IEnumerable<SPAlternateUrl>
    {
        private readonly SPWebApplication application;

        internal SPAlternateUrlCollection(SPWebApplication application)
        {
            this.application = application;
        }

        private List<SPAlternateUrl> All()
        {
            var urls = new List<SPAlternateUrl> { new SPAlternateUrl(application.Url, SPUrlZone.Default) };
            foreach (XElement alternate in application.Xml.Elements("AlternateUrl"))
            {
                SPUrlZone zone;
                if (!Enum.TryParse(SPXml.Get(alternate, "Zone", "Default"), true, out zone))
                    zone = SPUrlZone.Default;
                urls.Add(new SPAlternateUrl(SPXml.Get(alternate, "Url"), zone));
            }
            return urls;
        }

        public int Count { get { return All().Count; } }

        public SPAlternateUrl GetResponseUrl(SPUrlZone zone)
        {
            List<SPAlternateUrl> urls = All();
            return urls.FirstOrDefault(u => u.UrlZone == zone) ?? urls[0];
        }

        public IEnumerator<SPAlternateUrl> GetEnumerator()
        {
            return All().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
