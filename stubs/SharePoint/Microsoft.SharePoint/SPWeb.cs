// Stand-in for Microsoft.SharePoint.SPWeb, which no registry serves: a web (site) of the in-memory farm with its
// lists, columns, content types, folders and property bag.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPWeb : SPSecurableObject, IDisposable
    {
        private readonly string missingUrl;

        internal SPWeb(SPSite site, XElement xml)
        {
            Site = site;
            Xml = xml;
        }

        internal SPWeb(SPSite site, string missingServerRelativeUrl)
        {
            Site = site;
            missingUrl = missingServerRelativeUrl;
        }

        internal XElement Xml { get; private set; }

        public SPSite Site { get; private set; }

        public bool Exists { get { return Xml != null; } }

        public Guid ID { get { return SPXml.GetGuid(Xml, "Id"); } }

        public string Title
        {
            get { return SPXml.Get(Xml, "Title", string.Empty); }
            set { Xml.SetAttributeValue("Title", value); }
        }

        public string Description
        {
            get { return SPXml.Get(Xml, "Description", string.Empty); }
            set { Xml.SetAttributeValue("Description", value); }
        }

        public string ServerRelativeUrl
        {
            get { return Xml == null ? missingUrl : SPXml.Get(Xml, "Url", "/"); }
        }

        public string Url
        {
            get { return Site.MakeFullUrl(ServerRelativeUrl).TrimEnd('/'); }
        }

        public string Name
        {
            get
            {
                string url = ServerRelativeUrl.TrimEnd('/');
                return url.Substring(url.LastIndexOf('/') + 1);
            }
        }

        public DateTime Created
        {
            get { return SPFieldDateTime.ParseDate(SPXml.Get(Xml, "Created")) ?? DateTime.MinValue; }
        }

        public bool IsRootWeb
        {
            get { return Xml.Parent != null && Xml.Parent.Name == "Site"; }
        }

        public SPWeb ParentWeb
        {
            get { return IsRootWeb ? null : new SPWeb(Site, Xml.Parent); }
        }

        public SPWebCollection Webs
        {
            get { return new SPWebCollection(Site, Xml.Elements("Web").ToList(), this); }
        }

        /// <summary>
        /// Returns every sub web, just as Webs does. SharePoint's method leaves out the sub webs
        /// the current user has no permission to see.
        /// </summary>
        public SPWebCollection GetSubwebsForCurrentUser()
        {
            return Webs;
        }

        public SPListCollection Lists
        {
            get { return new SPListCollection(this); }
        }

        /// <summary>The columns of this web.</summary>
        public SPFieldCollection Fields
        {
            get { return new SPFieldCollection(this, SPXml.Child(Xml, "Fields"), null); }
        }

        /// <summary>The columns of this web and of its parent webs.</summary>
        public SPFieldCollection AvailableFields
        {
            get
            {
                var elements = Xml.AncestorsAndSelf("Web").SelectMany(w => w.Elements("Fields").Elements("Field")).ToList();
                return new SPFieldCollection(this, SPXml.Child(Xml, "Fields"), null, elements);
            }
        }

        public SPContentTypeCollection ContentTypes
        {
            get { return new SPContentTypeCollection(this, null, SPXml.Child(Xml, "ContentTypes")); }
        }

        public SPContentTypeCollection AvailableContentTypes
        {
            get
            {
                var elements = Xml.AncestorsAndSelf("Web").SelectMany(w => w.Elements("ContentTypes").Elements("ContentType")).ToList();
                return new SPContentTypeCollection(this, null, SPXml.Child(Xml, "ContentTypes"), elements);
            }
        }

        public SPFieldTypeDefinitionCollection FieldTypeDefinitionCollection
        {
            get { return new SPFieldTypeDefinitionCollection(this); }
        }

        public SPFolder RootFolder
        {
            get { return SPFolder.ForWeb(this, Xml); }
        }

        public SPFolderCollection Folders
        {
            get { return RootFolder.SubFolders; }
        }

        private SPPropertyBag properties;

        /// <summary>The web's property bag; one bag per SPWeb object, so that values set on it are the ones that
        /// Properties.Update() writes.</summary>
        public SPPropertyBag Properties
        {
            get { return properties ?? (properties = new SPPropertyBag(Xml)); }
        }

        public Hashtable AllProperties
        {
            get { return new SPXmlHashtable(Xml); }
        }

        public void SetProperty(object key, object value)
        {
            SPXml.SetProperty(Xml, Convert.ToString(key), value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public object GetProperty(object key)
        {
            return SPXml.GetProperty(Xml, Convert.ToString(key));
        }

        public bool AllowUnsafeUpdates { get; set; }

        public bool RecycleBinEnabled
        {
            get { return Site.WebApplication.RecycleBinEnabled; }
        }

        /// <summary>The list templates: SharePoint's own, then the site collection's custom ones.</summary>
        public SPListTemplateCollection ListTemplates
        {
            get { return SPListTemplateCollection.ForWeb(this); }
        }

        public uint Language
        {
            get { return (uint)SPXml.GetInt(Xml, "Language", 1033); }
        }

        public CultureInfo Locale
        {
            get { return new CultureInfo(SPXml.GetInt(Xml, "Locale", (int)Language)); }
            set { Xml.SetAttributeValue("Locale", value.LCID); }
        }

        public CultureInfo UICulture
        {
            get { return new CultureInfo((int)Language); }
        }

        public int CurrencyLocaleID
        {
            get { return SPXml.GetInt(Xml, "CurrencyLocale", Locale.LCID); }
        }

        public int UIVersion
        {
            get { return SPXml.GetInt(Xml, "UIVersion", 4); }
            set { Xml.SetAttributeValue("UIVersion", value); }
        }

        public SPRegionalSettings RegionalSettings
        {
            get { return new SPRegionalSettings(this); }
        }

        /// <summary>The folder of the web's theme CSS (attribute ThemedCssFolderUrl of the web); null for a web without a theme.</summary>
        public string ThemedCssFolderUrl
        {
            get { return SPXml.Get(Xml, "ThemedCssFolderUrl"); }
        }

        /// <summary>Finds a list by its root folder URL (absolute, server-relative or web-relative).</summary>
        public SPList GetList(string strUrl)
        {
            SPList list = FindListByUrl(strUrl);
            if (list == null)
                throw new System.IO.FileNotFoundException("The list " + strUrl + " does not exist.");
            return list;
        }

        public SPList GetListFromUrl(string pageUrl)
        {
            return GetList(pageUrl);
        }

        public SPView GetViewFromUrl(string listViewUrl)
        {
            string path = ToServerRelative(listViewUrl);
            SPList list = GetList(path);
            SPView view = list.Views.Cast<SPView>().FirstOrDefault(v =>
                string.Equals(v.ServerRelativeUrl, path, StringComparison.OrdinalIgnoreCase));
            if (view == null)
                throw new System.IO.FileNotFoundException("The view " + listViewUrl + " does not exist.");
            return view;
        }

        public SPFolder GetFolder(string strUrl)
        {
            return SPFolder.Find(this, ToServerRelative(strUrl));
        }

        public SPFolder GetFolder(Guid uniqueId)
        {
            foreach (SPList list in Lists)
            {
                if (list.RootFolder.UniqueId == uniqueId)
                    return list.RootFolder;
                XElement item = list.ItemElements().FirstOrDefault(i => SPXml.GetGuid(i, "UniqueId") == uniqueId);
                if (item != null)
                    return SPFolder.ForItem(list, item);
            }
            return SPFolder.Missing(this, string.Empty);
        }

        public SPFile GetFile(string strUrl)
        {
            return SPFile.Find(this, ToServerRelative(strUrl));
        }

        public SPListItem GetListItem(string strUrl)
        {
            string path = ToServerRelative(strUrl);
            SPList list = FindListByUrl(path);
            if (list == null)
                throw new System.IO.FileNotFoundException("No list item at " + strUrl);
            foreach (XElement item in list.ItemElements())
                if (string.Equals(list.ItemServerRelativeUrl(item), path, StringComparison.OrdinalIgnoreCase))
                    return new SPListItem(list, item);
            throw new System.IO.FileNotFoundException("No list item at " + strUrl);
        }

        /// <summary>The current user as a user column's stored value ("id;#name").</summary>
        internal string CurrentUserLookupValue()
        {
            string login = Site.UserLoginName;
            string value = null;
            GetUserLookupValue(login, ref value);
            return value ?? "0;#" + login;
        }

        /// <summary>The stored user value ("id;#name") of a login name, adding the user to the site collection if
        /// needed. Written by the security area.</summary>
        partial void GetUserLookupValue(string loginName, ref string lookupValue);

        /// <summary>
        /// Saves the whole in-memory farm. The setters above already write the web's XML, whereas
        /// SharePoint holds changes to a web's properties until Update is called.
        /// </summary>
        public void Update()
        {
            SPFarm.Local.Save();
        }

        public void Delete()
        {
            if (IsRootWeb)
                throw new SPException("The root web of a site collection cannot be deleted.");
            Xml.Remove();
            SPFarm.Local.Save();
        }

        /// <summary>
        /// Does nothing, as does Close: the web is only a view over the farm's XML. SharePoint's
        /// SPWeb holds server resources that Dispose and Close release.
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

        /// <summary>Turns an absolute, server-relative or web-relative URL into a server-relative one.</summary>
        internal string ToServerRelative(string url)
        {
            if (string.IsNullOrEmpty(url))
                return ServerRelativeUrl;
            Uri uri = SPXml.HttpUri(url);
            if (uri != null)
                url = Uri.UnescapeDataString(uri.AbsolutePath);
            int query = url.IndexOf('?');
            if (query >= 0)
                url = url.Substring(0, query);
            if (!url.StartsWith("/"))
                url = SPXml.CombineUrl(ServerRelativeUrl, url);
            return url.Length > 1 ? url.TrimEnd('/') : url;
        }

        internal SPList FindListByUrl(string url)
        {
            string path = ToServerRelative(url);
            SPList best = null;
            int bestLength = -1;
            foreach (XElement list in Xml.Elements("List"))
            {
                string root = SPXml.CombineUrl(ServerRelativeUrl, SPXml.Get(list, "Url", string.Empty));
                if (SPSite.IsUnder(path, root) && root.Length > bestLength)
                {
                    best = SPList.Create(this, list);
                    bestLength = root.Length;
                }
            }
            return best;
        }
    }
}
