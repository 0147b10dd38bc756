// Stand-in for Microsoft.SharePoint: TEMPORARY minimal declarations of sp-content's classes that the security,
// feature and event code needs, until sp-content's classes land in main. Removed when they do.
using System;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        public SPSite(string url) { Url = url; }
        public SPSite(Guid id) { }
        internal XElement Xml { get; set; }
        public string Url { get; set; }
        public Guid ID { get; set; }
        public SPWeb RootWeb { get; set; }
        public SPWebApplication WebApplication { get; set; }
        public SPWeb OpenWeb() { return RootWeb; }
        public SPWeb OpenWeb(Guid id) { return RootWeb; }
        public void Dispose() { }
    }

    public partial class SPWeb
    {
        internal XElement Xml { get; set; }
        public SPSite Site { get; set; }
        public SPWeb ParentWeb { get; set; }
        public bool IsRootWeb { get { return ParentWeb == null; } }
        public Guid ID { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
        public SPRegionalSettings RegionalSettings { get; set; }
        public System.Globalization.CultureInfo Locale { get; set; }
    }

    public partial class SPRegionalSettings { public SPTimeZone TimeZone { get; set; } }

    public partial class SPTimeZone { public DateTime UTCToLocalTime(DateTime date) { return date.ToLocalTime(); } }

    public enum SPCalendarType { None = 0, Gregorian = 1, Japan = 3, Taiwan = 4, Korea = 5, Hijri = 6, Thai = 7, Hebrew = 8, GregorianMEFrench = 9, GregorianArabic = 10, GregorianXLITEnglish = 11, GregorianXLITFrench = 12, KoreaJapanLunar = 14, ChineseLunar = 15, SakaEra = 16, UmAlQura = 23 }

    public partial class SPList
    {
        internal XElement Xml { get; set; }
        public SPWeb ParentWeb { get; set; }
        public Guid ID { get; set; }
        public string Title { get; set; }
    }

    public partial class SPListItem
    {
        internal XElement Xml { get; set; }
        public SPList ParentList { get; set; }
        public SPWeb Web { get { return ParentList.ParentWeb; } }
        public int ID { get; set; }
        public object this[string name] { get { return Xml.Attribute(name)?.Value; } set { Xml.SetAttributeValue(name, value); } }
        public SPFieldCollection Fields { get; set; }
        partial void RaiseItemEvent(string eventName, ref string errorMessage);
    }

    public partial class SPField { public string InternalName { get; set; } }

    public partial class SPFieldCollection : System.Collections.Generic.List<SPField> { }

    public partial class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        internal XElement Xml { get; set; }
        public static SPFarm Local { get; set; }
        public Guid Id { get; set; }
        public SPWebApplicationCollection WebApplications { get; set; }
        public System.Collections.Hashtable Properties { get; set; }
        public void Save() { }
    }

    public partial class SPWebApplication
    {
        internal SPWebApplication(SPFarm farm, XElement xml, string requestUrl = null) { Farm = farm; Xml = xml; }
        internal XElement Xml { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public SPFarm Farm { get; set; }
        public SPSiteCollection Sites { get; set; }
        public void Update() { }
    }

    public partial class SPSiteCollection : System.Collections.Generic.List<SPSite> { }

    public partial class SPWebApplicationCollection : System.Collections.Generic.IEnumerable<SPWebApplication>
    {
        internal SPWebApplicationCollection(SPFarm farm) { }
        public SPWebApplication this[Guid id] { get { return null; } }
        public System.Collections.Generic.IEnumerator<SPWebApplication> GetEnumerator() { yield break; }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public partial class PickerEntity
    {
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public bool IsResolved { get; set; }
        public string EntityType { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDisplayName { get; set; }
        public Microsoft.SharePoint.Administration.Claims.SPClaim Claim { get; set; }
    }
}
