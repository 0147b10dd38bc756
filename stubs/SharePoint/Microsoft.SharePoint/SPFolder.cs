// Stand-in for Microsoft.SharePoint.SPFolder, which no registry serves: a folder of a web, the root folder of a
// list, a folder item of a list, or a library's Forms folder.
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFolder
    {
        private readonly string missingUrl;
        private bool forms;

        private SPFolder(SPWeb web, SPList list, XElement xml, string missingUrl)
        {
            ParentWeb = web;
            List = list;
            Xml = xml;
            this.missingUrl = missingUrl;
        }

        /// <summary>A web's root folder (xml is the Web element) or a folder of the web (a Folder element).</summary>
        internal static SPFolder ForWeb(SPWeb web, XElement xml) { return new SPFolder(web, null, xml, null); }

        internal static SPFolder ForList(SPList list) { return new SPFolder(list.ParentWeb, list, list.Xml, null); }

        /// <summary>A library's Forms folder (its forms' and views' pages), which has no list item.</summary>
        internal static SPFolder ForForms(SPList list) { return new SPFolder(list.ParentWeb, list, list.Xml, null) { forms = true }; }

        internal static SPFolder ForItem(SPList list, XElement item) { return new SPFolder(list.ParentWeb, list, item, null); }

        internal static SPFolder Missing(SPWeb web, string serverRelativeUrl) { return new SPFolder(web, null, null, serverRelativeUrl); }

        /// <summary>The folder at a server-relative URL: a list's root folder or folder item, or a folder of the web.</summary>
        internal static SPFolder Find(SPWeb web, string url)
        {
            if (string.Equals(url.TrimEnd('/'), web.ServerRelativeUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                return ForWeb(web, web.Xml);
            SPList list = web.FindListByUrl(url);
            if (list != null)
            {
                string relative = list.ListRelativeFolder(url);
                if (relative.Length == 0)
                    return ForList(list);
                XElement item = list.ItemElements().FirstOrDefault(i => SPXml.GetInt(i, "FSObjType") == 1
                    && string.Equals(SPXml.CombineUrl(SPXml.Get(i, "Folder", string.Empty), SPXml.Get(i, "Name", string.Empty)).Trim('/'),
                        relative, StringComparison.OrdinalIgnoreCase));
                return item == null ? Missing(web, url) : ForItem(list, item);
            }
            if (!SPSite.IsUnder(url, web.ServerRelativeUrl))
                return Missing(web, url);
            XElement folder = web.Xml;
            string rest = url.Substring(web.ServerRelativeUrl.TrimEnd('/').Length).Trim('/');
            foreach (string name in rest.Split('/'))
            {
                folder = folder.Elements("Folder").FirstOrDefault(f => string.Equals(SPXml.Get(f, "Name"), name, StringComparison.OrdinalIgnoreCase));
                if (folder == null)
                    return Missing(web, url);
            }
            return ForWeb(web, folder);
        }

        internal XElement Xml { get; private set; }

        internal SPList List { get; private set; }

        public SPWeb ParentWeb { get; private set; }

        public bool Exists { get { return Xml != null; } }

        internal bool IsListRoot { get { return List != null && Xml == List.Xml && !forms; } }

        private bool IsItem { get { return List != null && Xml != null && Xml.Name == "Item"; } }

        /// <summary>The folder's path inside its list ("" for the root folder).</summary>
        internal string ListPath
        {
            get { return forms ? "Forms" : IsItem ? SPXml.CombineUrl(SPXml.Get(Xml, "Folder", string.Empty), SPXml.Get(Xml, "Name", string.Empty)).Trim('/') : string.Empty; }
        }

        public string Name
        {
            get
            {
                string url = ServerRelativeUrl.TrimEnd('/');
                return url.Substring(url.LastIndexOf('/') + 1);
            }
        }

        public string ServerRelativeUrl
        {
            get
            {
                if (Xml == null)
                    return missingUrl;
                if (List != null)
                    return SPXml.CombineUrl(List.RootFolderUrl, ListPath);
                return SPXml.CombineUrl(ParentWeb.ServerRelativeUrl, string.Join("/", Xml.AncestorsAndSelf("Folder").Reverse().Select(f => SPXml.Get(f, "Name"))));
            }
        }

        /// <summary>The URL relative to the web.</summary>
        public string Url
        {
            get { return ServerRelativeUrl.Substring(ParentWeb.ServerRelativeUrl.TrimEnd('/').Length).TrimStart('/'); }
        }

        public Guid UniqueId
        {
            get
            {
                if (Xml == null)
                    return Guid.Empty;
                if (IsItem || Xml.Name == "Folder")
                {
                    if (Xml.Attribute("UniqueId") == null)
                        Xml.SetAttributeValue("UniqueId", Guid.NewGuid());
                    return SPXml.GetGuid(Xml, "UniqueId");
                }
                if (IsListRoot || forms)
                {
                    string id = forms ? "FormsFolderId" : "RootFolderId";
                    if (Xml.Attribute(id) == null)
                        Xml.SetAttributeValue(id, Guid.NewGuid());
                    return SPXml.GetGuid(Xml, id);
                }
                return SPXml.GetGuid(Xml, "Id");
            }
        }

        /// <summary>The program id of a folder item of a special kind (attribute ProgId, such as a document set's).</summary>
        public string ProgID
        {
            get { return Xml == null ? null : SPXml.Get(Xml, "ProgId"); }
        }

        public Guid ContainingDocumentLibrary
        {
            get { return List != null && List.BaseType == SPBaseType.DocumentLibrary ? List.ID : Guid.Empty; }
        }

        public Guid ParentListId { get { return List == null ? Guid.Empty : List.ID; } }

        /// <summary>The folder's list item (null for root folders and folders outside lists).</summary>
        public SPListItem Item { get { return IsItem ? new SPListItem(List, Xml) : null; } }

        public SPFolder ParentFolder
        {
            get
            {
                string url = ServerRelativeUrl.TrimEnd('/');
                int slash = url.LastIndexOf('/');
                if (slash < 0 || url.Length == 0)
                    return null;
                string parent = slash == 0 ? "/" : url.Substring(0, slash);
                return Find(ParentWeb.Site.OpenWeb(parent, false), parent);
            }
        }

        public SPFolderCollection SubFolders { get { return new SPFolderCollection(this); } }

        public SPFileCollection Files { get { return new SPFileCollection(this); } }

        public int ItemCount
        {
            get
            {
                if (List != null)
                    return List.ItemElements().Count(i => SPXml.Get(i, "Folder", string.Empty) == ListPath);
                return Xml.Elements("Folder").Count() + Xml.Elements("File").Count();
            }
        }

        public Hashtable Properties
        {
            // For the Forms folder, each read returns a new empty table, so values set on it are
            // lost on the next read and on Update. SharePoint keeps a folder's property bag.
            get { return forms ? new Hashtable() : new SPXmlHashtable(Xml); }
        }

        public void Update()
        {
            SPFarm.Local.Save();
        }

        public void Delete()
        {
            if (IsItem)
                new SPListItem(List, Xml).Delete();
            else if (IsListRoot)
                List.Delete();
            else if (Xml != null && Xml.Name == "Folder")
            {
                Xml.Remove();
                SPFarm.Local.Save();
            }
        }

        public override string ToString()
        {
            return Url;
        }
    }
}
