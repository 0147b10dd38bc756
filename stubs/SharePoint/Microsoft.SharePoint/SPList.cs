// Stand-in for Microsoft.SharePoint.SPList, which no registry serves: a list of the in-memory farm with its columns,
// views, content types, folders and items.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPList : SPSecurableObject
    {
        internal SPList(SPWeb web, XElement xml)
        {
            ParentWeb = web;
            Xml = xml;
        }

        internal static SPList Create(SPWeb web, XElement xml)
        {
            if (SPXml.GetInt(xml, "BaseType") == (int)SPBaseType.DocumentLibrary)
                return new SPDocumentLibrary(web, xml);
            return new SPList(web, xml);
        }

        internal XElement Xml { get; private set; }

        public SPWeb ParentWeb { get; private set; }

        public string ParentWebUrl { get { return ParentWeb.ServerRelativeUrl; } }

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

        public SPListTemplateType BaseTemplate
        {
            get { return (SPListTemplateType)SPXml.GetInt(Xml, "BaseTemplate", (int)SPListTemplateType.GenericList); }
        }

        public SPBaseType BaseType
        {
            get { return (SPBaseType)SPXml.GetInt(Xml, "BaseType", (int)SPBaseType.GenericList); }
        }

        public bool Hidden
        {
            get { return SPXml.GetBool(Xml, "Hidden"); }
            set { SPXml.SetBool(Xml, "Hidden", value); }
        }

        public bool EnableVersioning
        {
            get { return SPXml.GetBool(Xml, "EnableVersioning"); }
            set { SPXml.SetBool(Xml, "EnableVersioning", value); }
        }

        public bool EnableMinorVersions
        {
            get { return SPXml.GetBool(Xml, "EnableMinorVersions"); }
            set { SPXml.SetBool(Xml, "EnableMinorVersions", value); }
        }

        public bool EnableModeration
        {
            get { return SPXml.GetBool(Xml, "EnableModeration"); }
            set { SPXml.SetBool(Xml, "EnableModeration", value); }
        }

        public bool EnableAttachments
        {
            get { return SPXml.GetBool(Xml, "EnableAttachments", BaseType != SPBaseType.DocumentLibrary); }
            set { SPXml.SetBool(Xml, "EnableAttachments", value); }
        }

        public bool ForceCheckout
        {
            get { return SPXml.GetBool(Xml, "ForceCheckout"); }
            set { SPXml.SetBool(Xml, "ForceCheckout", value); }
        }

        public bool ContentTypesEnabled
        {
            get { return SPXml.GetBool(Xml, "ContentTypesEnabled"); }
            set { SPXml.SetBool(Xml, "ContentTypesEnabled", value); }
        }

        public bool AllowContentTypes
        {
            get { return SPXml.GetBool(Xml, "AllowContentTypes", true); }
        }

        public bool AllowDeletion
        {
            get { return SPXml.GetBool(Xml, "AllowDeletion", true); }
        }

        public DefaultItemOpen DefaultItemOpen
        {
            get { return SPXml.Get(Xml, "DefaultItemOpen") == "Browser" ? DefaultItemOpen.Browser : DefaultItemOpen.PreferClient; }
            set { Xml.SetAttributeValue("DefaultItemOpen", value.ToString()); }
        }

        public Guid DefaultContentApprovalWorkflowId
        {
            get { return SPXml.GetGuid(Xml, "DefaultContentApprovalWorkflowId"); }
            set { Xml.SetAttributeValue("DefaultContentApprovalWorkflowId", value); }
        }

        public bool RequestAccessEnabled
        {
            get { return SPXml.GetBool(Xml, "RequestAccessEnabled", true); }
        }

        public bool HasExternalDataSource
        {
            get { return SPXml.GetBool(Xml, "HasExternalDataSource"); }
        }

        /// <summary>Whether the list has more items than its web application's list view threshold.</summary>
        public bool IsThrottled
        {
            get { return ItemCount > ParentWeb.Site.WebApplication.MaxItemsPerThrottledOperation; }
        }

        public string ImageUrl
        {
            get { return SPXml.Get(Xml, "ImageUrl", BaseType == SPBaseType.DocumentLibrary ? "/_layouts/images/itdl.gif" : "/_layouts/images/itgen.gif"); }
        }

        public DateTime Created
        {
            get { return SPFieldDateTime.ParseDate(SPXml.Get(Xml, "Created")) ?? DateTime.MinValue; }
        }

        public DateTime LastItemDeletedDate
        {
            get { return SPFieldDateTime.ParseDate(SPXml.Get(Xml, "LastItemDeletedDate")) ?? Created; }
        }

        /// <summary>The list's properties as attributes of one element, as SharePoint writes them.</summary>
        public string PropertiesXml
        {
            get
            {
                var list = new XElement("List");
                foreach (XAttribute attribute in Xml.Attributes())
                    list.SetAttributeValue(attribute.Name, attribute.Value);
                if (ForceCheckout)
                    list.SetAttributeValue("RequireCheckout", "True");
                return list.ToString(SaveOptions.DisableFormatting);
            }
        }

        public string SchemaXml
        {
            get
            {
                var list = new XElement("List", Xml.Attributes(), new XElement(Xml.Element("Fields") ?? new XElement("Fields")));
                return list.ToString(SaveOptions.DisableFormatting);
            }
        }

        public SPFolder RootFolder
        {
            get { return SPFolder.ForList(this); }
        }

        internal string RootFolderUrl
        {
            get { return SPXml.CombineUrl(ParentWeb.ServerRelativeUrl, SPXml.Get(Xml, "Url", string.Empty)); }
        }

        private SPFieldCollection fields;

        public SPFieldCollection Fields
        {
            get { return fields ?? (fields = new SPFieldCollection(ParentWeb, SPBuiltInFieldId.EveryListFields(SPXml.Child(Xml, "Fields")), this)); }
        }

        public SPViewCollection Views
        {
            get { return new SPViewCollection(this); }
        }

        public SPView DefaultView
        {
            get
            {
                List<SPView> views = Views.Cast<SPView>().ToList();
                return views.FirstOrDefault(v => v.DefaultView) ?? views.FirstOrDefault();
            }
        }

        public string DefaultViewUrl
        {
            get
            {
                SPView view = DefaultView;
                return view != null ? view.ServerRelativeUrl : SPXml.CombineUrl(RootFolderUrl, BaseType == SPBaseType.DocumentLibrary ? "Forms/AllItems.aspx" : "AllItems.aspx");
            }
        }

        public string DefaultEditFormUrl
        {
            get { return Forms[PAGETYPE.PAGE_EDITFORM].ServerRelativeUrl; }
        }

        public string DefaultDisplayFormUrl
        {
            get { return Forms[PAGETYPE.PAGE_DISPLAYFORM].ServerRelativeUrl; }
        }

        public SPFormCollection Forms
        {
            get { return new SPFormCollection(this); }
        }

        public SPContentTypeCollection ContentTypes
        {
            get { return new SPContentTypeCollection(ParentWeb, this, SPXml.Child(Xml, "ContentTypes")); }
        }

        /// <summary>Every item and file of the list, in every folder (folders excluded).</summary>
        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, ItemElements().Where(i => SPXml.GetInt(i, "FSObjType") == 0).ToList()); }
        }

        /// <summary>Every folder of the list, in every folder.</summary>
        public SPListItemCollection Folders
        {
            get { return new SPListItemCollection(this, ItemElements().Where(i => SPXml.GetInt(i, "FSObjType") == 1).ToList()); }
        }

        public int ItemCount
        {
            get { return ItemElements().Count(); }
        }

        public SPListItemCollection GetItems(SPQuery query)
        {
            return query.Run(this);
        }

        public SPListItemCollection GetItems(SPQuery query, string viewId)
        {
            SPView view = GetView(new Guid(viewId));
            var combined = new SPQuery(view);
            combined.Query = string.IsNullOrEmpty(query.Query) ? view.Query : query.Query;
            combined.RowLimit = query.RowLimit > 0 ? query.RowLimit : view.RowLimit;
            combined.Folder = query.Folder;
            combined.ViewAttributes = query.ViewAttributes;
            combined.ListItemCollectionPosition = query.ListItemCollectionPosition;
            if (!string.IsNullOrEmpty(query.ViewFields))
                combined.ViewFields = query.ViewFields;
            return combined.Run(this);
        }

        public SPListItemCollection GetItems(SPView view)
        {
            return new SPQuery(view).Run(this);
        }

        public SPListItemCollection GetItems(params string[] fields)
        {
            // The fields argument is ignored, so every item comes back with all its values;
            // SharePoint loads only the named fields.
            return Items;
        }

        public DataTable GetDataTable(SPQuery query, SPListGetDataTableOptions options, out SPListItemCollectionPosition position)
        {
            // The options argument is never read, so the table's column types and formatting do
            // not follow it as they do in SharePoint.
            SPListItemCollection items = GetItems(query);
            position = items.ListItemCollectionPosition;
            return items.GetDataTable();
        }

        public SPListItem GetItemById(int id)
        {
            XElement item = ItemElements().FirstOrDefault(i => SPXml.GetInt(i, "ID") == id);
            if (item == null)
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(this, item);
        }

        public SPListItem GetItemByUniqueId(Guid uniqueId)
        {
            XElement item = ItemElements().FirstOrDefault(i => SPXml.GetGuid(i, "UniqueId") == uniqueId);
            if (item == null)
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(this, item);
        }

        public SPView GetView(Guid viewGuid)
        {
            SPView view = Views.Cast<SPView>().FirstOrDefault(v => v.ID == viewGuid);
            if (view == null)
                throw new ArgumentException("The view " + viewGuid + " does not exist in the list " + Title + ".");
            return view;
        }

        /// <summary>A new item in the root folder; it is stored on Update().</summary>
        public SPListItem AddItem()
        {
            return new SPListItem(this, string.Empty, SPFileSystemObjectType.File, null);
        }

        /// <summary>A new item or folder in the given folder (server-relative or list-relative URL); stored on Update().</summary>
        public SPListItem AddItem(string folderUrl, SPFileSystemObjectType underlyingObjectType, string leafName)
        {
            return new SPListItem(this, ListRelativeFolder(folderUrl), underlyingObjectType, leafName);
        }

        public SPListItem AddItem(string folderUrl, SPFileSystemObjectType underlyingObjectType)
        {
            return AddItem(folderUrl, underlyingObjectType, null);
        }

        public void Update()
        {
            // The setters above write straight into the shared XML, so other objects for this list
            // see a change before Update(), which only saves the farm; SharePoint keeps such
            // changes on this object until Update() commits them.
            SPFarm.Local.Save();
        }

        public void Delete()
        {
            Xml.Remove();
            SPFarm.Local.Save();
        }

        public override string ToString()
        {
            return Title;
        }

        internal IEnumerable<XElement> ItemElements()
        {
            XElement items = Xml.Element("Items");
            return items == null ? Enumerable.Empty<XElement>() : items.Elements("Item");
        }

        internal int NextItemId()
        {
            int next = Math.Max(SPXml.GetInt(Xml, "NextId", 1), ItemElements().Select(i => SPXml.GetInt(i, "ID")).DefaultIfEmpty(0).Max() + 1);
            Xml.SetAttributeValue("NextId", next + 1);
            return next;
        }

        /// <summary>Turns a folder URL (absolute, server-relative or list-relative) into one relative to the root folder.</summary>
        internal string ListRelativeFolder(string folderUrl)
        {
            if (string.IsNullOrEmpty(folderUrl))
                return string.Empty;
            string path = folderUrl;
            if (path.StartsWith("/") || SPXml.HttpUri(path) != null)
            {
                path = ParentWeb.ToServerRelative(path);
                string root = RootFolderUrl;
                if (!SPSite.IsUnder(path, root))
                    throw new ArgumentException("The folder " + folderUrl + " is not in the list " + Title + ".");
                path = path.Length > root.Length ? path.Substring(root.Length + 1) : string.Empty;
            }
            return path.Trim('/');
        }

        internal string ItemServerRelativeUrl(XElement item)
        {
            return SPXml.CombineUrl(SPXml.CombineUrl(RootFolderUrl, SPXml.Get(item, "Folder", string.Empty)), ItemLeafName(item));
        }

        internal static string ItemLeafName(XElement item)
        {
            return SPXml.Get(item, "Name") ?? SPXml.GetInt(item, "ID") + "_.000";
        }
    }
}
