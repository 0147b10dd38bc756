// Stand-in for Microsoft.SharePoint: TEMPORARY minimal declarations of sp-content's classes that the security,
// feature and event code needs, mirroring sp-content's members, until sp-content's classes land in main.
// Delete this file when they do.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        public SPSite(string requestUrl) { Url = requestUrl; }
        public SPSite(Guid id) : this(id, SPUrlZone.Default) { }
        public SPSite(Guid id, SPUrlZone zone) { }
        internal XElement Xml { get; set; }
        public string Url { get; set; }
        public Guid ID { get; set; }
        public SPWeb RootWeb { get; set; }
        public SPWebApplication WebApplication { get; set; }
        public SPWeb OpenWeb() { return RootWeb; }
        public SPWeb OpenWeb(Guid gWebId) { return RootWeb; }
        public void Dispose() { }
    }

    public partial class SPWeb : SPSecurableObject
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
        public SPListCollection Lists { get; set; }
    }

    public partial class SPListCollection { public SPList this[Guid uniqueID] { get { return null; } } }

    public static partial class SPBuiltInFieldId
    {
        public static readonly Guid Title = Guid.Empty, Notes = Guid.Empty, JobTitle = Guid.Empty, Department = Guid.Empty;
    }

    public partial class SPRegionalSettings { public SPTimeZone TimeZone { get; set; } }

    public partial class SPTimeZone { public DateTime UTCToLocalTime(DateTime date) { return date.ToLocalTime(); } }

    public enum SPCalendarType { None = 0, Gregorian = 1, Japan = 3, Taiwan = 4, Korea = 5, Hijri = 6, Thai = 7, Hebrew = 8, GregorianMEFrench = 9, GregorianArabic = 10, GregorianXLITEnglish = 11, GregorianXLITFrench = 12, KoreaJapanLunar = 14, ChineseLunar = 15, SakaEra = 16, UmAlQura = 23 }

    public partial class SPList : SPSecurableObject
    {
        internal XElement Xml { get; set; }
        public SPWeb ParentWeb { get; set; }
        public Guid ID { get; set; }
        public string Title { get; set; }
    }

    public abstract partial class SPItem : SPSecurableObject
    {
        public abstract int ID { get; }
        public abstract object this[string fieldName] { get; set; }
    }

    public partial class SPListItem : SPItem
    {
        internal XElement Element { get; set; }
        public SPList ParentList { get; set; }
        public SPWeb Web { get { return ParentList.ParentWeb; } }
        public override int ID { get { return 0; } }
        public override object this[string fieldName] { get { return Element.Attribute(fieldName)?.Value; } set { Element.SetAttributeValue(fieldName, value); } }
        public SPFieldCollection Fields { get; set; }
        partial void RaiseItemEvent(string eventName, ref string errorMessage);
    }

    public partial class SPContext
    {
        public SPSite Site { get; set; }
        public SPWeb Web { get; set; }
    }

    public partial class SPField { public string InternalName { get; set; } }

    public partial class SPFieldCollection : List<SPField> { }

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
        internal string Url { get; set; }
        public void Update() { }
    }

    public partial class SPSiteCollection : List<SPSite> { }

    public partial class SPWebApplicationCollection : IEnumerable<SPWebApplication>
    {
        internal SPWebApplicationCollection(SPFarm farm) { }
        public SPWebApplication this[Guid id] { get { return null; } }
        public IEnumerator<SPWebApplication> GetEnumerator() { yield break; }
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
