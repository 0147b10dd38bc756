// Stand-in for Microsoft.SharePoint.Administration.SPWebApplication, which no registry serves: a web application
// of the in-memory farm (its URLs and site collections).
using System;
using System.Collections;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        private readonly string requestUrl;

        internal SPWebApplication(SPFarm farm, XElement xml, string requestUrl = null)
        {
            Farm = farm;
            Xml = xml;
            this.requestUrl = requestUrl;
        }

        internal XElement Xml { get; private set; }

        public SPFarm Farm { get; private set; }

        public Guid Id { get { return SPXml.GetGuid(Xml, "Id"); } }

        public string Name
        {
            get { return SPXml.Get(Xml, "Name", string.Empty); }
            set { Xml.SetAttributeValue("Name", value); }
        }

        /// <summary>The URL of the web application in the Default zone, ending with "/".</summary>
        internal string Url
        {
            get { return SPXml.Get(Xml, "Url", "http://localhost/").TrimEnd('/') + "/"; }
        }

        /// <summary>The URL the web application was reached by (its own or an alternate one).</summary>
        internal string RequestUrl
        {
            get { return requestUrl == null ? Url : requestUrl.TrimEnd('/') + "/"; }
        }

        public bool IsAdministrationWebApplication
        {
            get { return SPXml.GetBool(Xml, "Administration"); }
        }

        /// <summary>Whether deleted items go to a recycle bin (the stand-in keeps none: false unless the farm file says so).</summary>
        public bool RecycleBinEnabled
        {
            get { return SPXml.GetBool(Xml, "RecycleBinEnabled"); }
            set { SPXml.SetBool(Xml, "RecycleBinEnabled", value); }
        }

        /// <summary>Farm administrators are not held to the list view threshold.</summary>
        public bool CurrentUserIgnoreThrottle()
        {
            return Farm.CurrentUserIsAdministrator();
        }

        public SPSiteCollection Sites
        {
            get { return new SPSiteCollection(this); }
        }

        public SPAlternateUrlCollection AlternateUrls
        {
            get { return new SPAlternateUrlCollection(this); }
        }

        public Hashtable Properties
        {
            get { return new SPXmlHashtable(Xml); }
        }

        public Uri GetResponseUri(SPUrlZone zone)
        {
            return new Uri(AlternateUrls.GetResponseUrl(zone).IncomingUrl);
        }

        public Uri GetResponseUri(SPUrlZone zone, string path)
        {
            return new Uri(GetResponseUri(zone), path ?? string.Empty);
        }

        public void Update()
        {
            Farm.Save();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
