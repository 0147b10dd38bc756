// Stand-in for Microsoft.SharePoint.SPListItem, which no registry serves: an item, file or folder of a list
// (<Item ID UniqueId FSObjType Folder Name><Value Name>...</Value></Item>). Values set on the item are kept until
// Update(), which raises the item events, keeps a version when the list has versioning, and saves the farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPListItem : SPItem
    {
        private readonly Dictionary<string, string> changes = new Dictionary<string, string>();
        private bool isNew;

        internal SPListItem(SPList list, XElement element)
        {
            ParentList = list;
            Element = element;
        }

        /// <summary>A new item (or folder) of the list, stored on Update().</summary>
        internal SPListItem(SPList list, string folder, SPFileSystemObjectType type, string leafName)
        {
            ParentList = list;
            isNew = true;
            Element = new XElement("Item",
                new XAttribute("ID", 0),
                new XAttribute("UniqueId", Guid.NewGuid()),
                new XAttribute("FSObjType", type == SPFileSystemObjectType.Folder ? 1 : 0),
                new XAttribute("Folder", folder ?? string.Empty));
            if (!string.IsNullOrEmpty(leafName))
                Element.SetAttributeValue("Name", leafName);
        }

        /// <summary>The item's element in the farm file (a detached one until a new item is updated).</summary>
        internal XElement Element { get; private set; }

        /// <summary>The values set since the last Update(), by internal name, as stored text (null clears).</summary>
        internal IDictionary<string, string> Changes { get { return changes; } }

        internal bool IsNew { get { return isNew; } }

        public SPList ParentList { get; private set; }

        public SPWeb Web { get { return ParentList.ParentWeb; } }

        public override int ID { get { return SPXml.GetInt(Element, "ID"); } }

        public Guid UniqueId { get { return SPXml.GetGuid(Element, "UniqueId"); } }

        public SPFileSystemObjectType FileSystemObjectType
        {
            get { return SPXml.GetInt(Element, "FSObjType") == 1 ? SPFileSystemObjectType.Folder : SPFileSystemObjectType.File; }
        }

        public override SPFieldCollection Fields { get { return ParentList.Fields; } }

        public string Title
        {
            get { return Convert.ToString(GetValue("Title"), CultureInfo.InvariantCulture); }
        }

        /// <summary>The leaf name: the file or folder name, "ID_.000" for a plain item.</summary>
        public string Name
        {
            get { return ChangedOrStored("FileLeafRef") ?? SPList.ItemLeafName(Element); }
        }

        public string DisplayName
        {
            get
            {
                if (FileSystemObjectType == SPFileSystemObjectType.Folder || ParentList.BaseType == SPBaseType.DocumentLibrary)
                {
                    string name = Name;
                    int dot = name.LastIndexOf('.');
                    return FileSystemObjectType == SPFileSystemObjectType.File && dot > 0 ? name.Substring(0, dot) : name;
                }
                return Title;
            }
        }

        /// <summary>The URL relative to the web ("Lists/Tasks/1_.000", "Shared Documents/a.docx").</summary>
        public string Url
        {
            get
            {
                string web = Web.ServerRelativeUrl.TrimEnd('/');
                return ServerRelativeUrl.Substring(web.Length).TrimStart('/');
            }
        }

        internal string ServerRelativeUrl
        {
            get { return SPXml.CombineUrl(FolderServerRelativeUrl, Name); }
        }

        internal string FolderServerRelativeUrl
        {
            get { return SPXml.CombineUrl(ParentList.RootFolderUrl, SPXml.Get(Element, "Folder", string.Empty)); }
        }

        public SPContentTypeId ContentTypeId
        {
            get
            {
                string id = ChangedOrStored("ContentTypeId");
                if (!string.IsNullOrEmpty(id))
                    return new SPContentTypeId(id);
                XElement type = ParentList.Xml.Elements("ContentTypes").Elements("ContentType")
                    .FirstOrDefault(c => (FileSystemObjectType == SPFileSystemObjectType.Folder)
                        == new SPContentTypeId(SPXml.Get(c, "ID")).IsChildOf(SPBuiltInContentTypeId.Folder));
                return type == null ? SPContentTypeId.Empty : new SPContentTypeId(SPXml.Get(type, "ID"));
            }
        }

        public SPContentType ContentType
        {
            get
            {
                SPContentTypeCollection types = ParentList.ContentTypes;
                return types[ContentTypeId] ?? types[types.BestMatch(ContentTypeId)];
            }
        }

        /// <summary>The item's file, for an item of a document library.</summary>
        public SPFile File
        {
            get
            {
                if (FileSystemObjectType == SPFileSystemObjectType.Folder || ParentList.BaseType != SPBaseType.DocumentLibrary)
                    return null;
                return new SPFile(Web, ParentList, Element);
            }
        }

        /// <summary>The folder an item of type folder stands for.</summary>
        public SPFolder Folder
        {
            get { return FileSystemObjectType == SPFileSystemObjectType.Folder ? SPFolder.ForItem(ParentList, Element) : null; }
        }

        public SPAttachmentCollection Attachments
        {
            get { return new SPAttachmentCollection(this); }
        }

        public SPListItemVersionCollection Versions
        {
            get { return new SPListItemVersionCollection(this); }
        }

        public SPModerationInformation ModerationInformation
        {
            get { return ParentList.EnableModeration ? new SPModerationInformation(this) : null; }
        }

        public Hashtable Properties
        {
            get { return new SPXmlHashtable(Element); }
        }

        /// <summary>For an occurrence of a recurring event: "ID.0.start" (UTC); else the stored value.</summary>
        public string RecurrenceID
        {
            get { return RawValue("RecurrenceID"); }
        }

        /// <summary>Whether a required column has no value.</summary>
        public bool MissingRequiredFields
        {
            get
            {
                return Fields.Cast<SPField>().Any(f => f.Required && !f.Hidden && !f.ReadOnlyField
                    && string.IsNullOrEmpty(ChangedOrStored(f.InternalName)));
            }
        }

        /// <summary>The item as a row of SharePoint's rowset XML (attributes ows_InternalName).</summary>
        public string Xml
        {
            get
            {
                XNamespace z = "#RowsetSchema";
                var row = new XElement(z + "row", new XAttribute(XNamespace.Xmlns + "z", z.NamespaceName));
                foreach (SPField column in Fields)
                {
                    string value = RawValue(column.InternalName);
                    if (value != null)
                        row.SetAttributeValue("ows_" + column.InternalName, value);
                }
                return row.ToString(SaveOptions.DisableFormatting);
            }
        }

        public override object this[string fieldName]
        {
            get { return GetValue(fieldName); }
            set { SetValue(FieldOf(fieldName), value); }
        }

        public object this[Guid fieldId]
        {
            get
            {
                SPField column = Fields.TryGetFieldByID(fieldId);
                if (column == null)
                    throw new ArgumentException("Value does not fall within the expected range.");
                return Typed(column, RawValue(column.InternalName));
            }
            set
            {
                SPField column = Fields.TryGetFieldByID(fieldId);
                if (column == null)
                    throw new ArgumentException("Value does not fall within the expected range.");
                SetValue(column, value);
            }
        }

        public object this[int index]
        {
            get { SPField column = Fields[index]; return Typed(column, RawValue(column.InternalName)); }
            set { SetValue(Fields[index], value); }
        }

        private SPField FieldOf(string fieldName)
        {
            SPField field = Fields.Find(fieldName);
            if (field == null)
                throw new ArgumentException("Value does not fall within the expected range.");
            return field;
        }

        private object GetValue(string fieldName)
        {
            SPField field = Fields.Find(fieldName);
            if (field == null)
            {
                // A name that is no column of the list still gives any value stored under it,
                // where SharePoint throws ArgumentException for every name the list has no column
                // for.
                string raw = RawValue(fieldName);
                if (raw == null && !IsComputed(fieldName))
                    throw new ArgumentException("Value does not fall within the expected range.");
                return raw;
            }
            return Typed(field, RawValue(field.InternalName));
        }

        private static bool IsComputed(string name)
        {
            switch (name)
            {
                case "ID": case "UniqueId": case "GUID": case "FileLeafRef": case "FileRef": case "FileDirRef":
                case "FSObjType": case "ContentType": case "ContentTypeId": case "LinkTitle": case "LinkTitleNoMenu":
                case "LinkFilename": case "LinkFilenameNoMenu": case "Attachments": case "_UIVersionString":
                case "_ModerationStatus": case "ItemChildCount": case "FolderChildCount": case "File_x0020_Size":
                case "CheckoutUser": case "ServerUrl": case "EncodedAbsUrl": case "BaseName":
                    return true;
                default:
                    return false;
            }
        }

        private object Typed(SPField field, string raw)
        {
            if (raw == null)
            {
                if (field.Type == SPFieldType.Attachments)
                    return false;
                return null;
            }
            switch (field.Type)
            {
                case SPFieldType.Counter:
                case SPFieldType.Integer:
                case SPFieldType.ModStat:
                    int number;
                    return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? (object)number : raw;
                case SPFieldType.ContentTypeId:
                    return new SPContentTypeId(raw);
                default:
                    return field.ParseStored(raw);
            }
        }

        private void SetValue(SPField field, object value)
        {
            changes[field.InternalName] = field.ToStored(value);
        }

        private string ChangedOrStored(string name)
        {
            string value;
            if (changes.TryGetValue(name, out value))
                return value;
            return Stored(Element, name);
        }

        internal static string Stored(XElement element, string name)
        {
            XElement value = element.Elements("Value").FirstOrDefault(v => (string)v.Attribute("Name") == name);
            return value == null ? null : value.Value;
        }

        /// <summary>The stored text of a column, or the text SharePoint computes for its own columns.</summary>
        internal string RawValue(string name)
        {
            string value;
            if (changes.TryGetValue(name, out value))
                return value;
            switch (name)
            {
                case "ID": return ID.ToString(CultureInfo.InvariantCulture);
                case "UniqueId":
                case "GUID": return UniqueId.ToString("B");
                case "FileLeafRef":
                case "LinkFilename":
                case "LinkFilenameNoMenu": return Name;
                case "BaseName": return DisplayName;
                case "FileRef": return ServerRelativeUrl;
                case "FileDirRef": return FolderServerRelativeUrl;
                case "ServerUrl": return ServerRelativeUrl;
                case "EncodedAbsUrl": return Web.Site.MakeFullUrl(ServerRelativeUrl);
                case "FSObjType": return SPXml.GetInt(Element, "FSObjType").ToString(CultureInfo.InvariantCulture);
                case "ContentTypeId": return ContentTypeId.ToString();
                case "ContentType": { SPContentType type = ContentType; return type == null ? null : type.Name; }
                case "LinkTitle":
                case "LinkTitleNoMenu": return Stored(Element, "Title");
                case "Attachments": return Element.Elements("Attachment").Any() ? "1" : "0";
                case "ItemChildCount":
                case "FolderChildCount":
                    {
                        if (FileSystemObjectType != SPFileSystemObjectType.Folder)
                            return "0";
                        string path = SPXml.CombineUrl(SPXml.Get(Element, "Folder", string.Empty), Name).Trim('/');
                        int kind = name == "ItemChildCount" ? 0 : 1;
                        return ParentList.ItemElements().Count(i => SPXml.Get(i, "Folder", string.Empty) == path
                            && SPXml.GetInt(i, "FSObjType") == kind).ToString(CultureInfo.InvariantCulture);
                    }
                case "File_x0020_Size":
                    {
                        XElement file = Element.Element("File");
                        XElement content = file == null ? null : file.Element("Content");
                        return content == null ? null : Convert.FromBase64String(content.Value).Length.ToString(CultureInfo.InvariantCulture);
                    }
                case "CheckoutUser":
                    {
                        XElement file = Element.Element("File");
                        return file == null ? null : SPXml.Get(file, "CheckedOutBy");
                    }
            }
            XElement calculated = ParentList.Xml.Elements("Fields").Elements("Field")
                .FirstOrDefault(f => SPXml.Get(f, "Name") == name && SPXml.Get(f, "Type") == "Calculated" && f.Element("Formula") != null);
            if (calculated != null)
                return SPFormula.Evaluate(this, new SPFieldCalculated(Fields, calculated));
            string stored = Stored(Element, name);
            if (stored == null && name == "_ModerationStatus")
                return "0";
            if (stored == null && name == "_UIVersionString")
                return "1.0";
            return stored;
        }

        /// <summary>Stores the values set since the last update as a new version (Modified and Editor set).</summary>
        public override void Update()
        {
            Save(true, true);
        }

        /// <summary>Stores the values without a new version and without touching Modified and Editor.</summary>
        public void SystemUpdate()
        {
            Save(false, false);
        }

        public void SystemUpdate(bool incrementListItemVersion)
        {
            Save(false, incrementListItemVersion);
        }

        /// <summary>Stores the values in the current version (Modified and Editor set).</summary>
        public void UpdateOverwriteVersion()
        {
            Save(true, false);
        }

        private void Save(bool touch, bool newVersion)
        {
            string error = null;
            RaiseItemEvent(isNew ? "ItemAdding" : "ItemUpdating", ref error);
            if (error != null)
                throw new SPException(error);

            CheckUniqueValues();
            bool added = isNew;
            DateTime now = DateTime.Now;
            string user = Web.CurrentUserLookupValue();
            if (isNew)
            {
                if (FileSystemObjectType == SPFileSystemObjectType.Folder && Element.Attribute("Name") == null)
                    Element.SetAttributeValue("Name", ChangedOrStored("FileLeafRef") ?? ChangedOrStored("Title"));
                Element.SetAttributeValue("ID", ParentList.NextItemId());
                SetStored("Created", SPFieldDateTime.FormatStored(now));
                SetStored("Author", user);
                SetStored("_UIVersionString", "1.0");
                if (ParentList.EnableModeration && !changes.ContainsKey("_ModerationStatus"))
                    SetStored("_ModerationStatus", ((int)(FileSystemObjectType == SPFileSystemObjectType.Folder
                        ? SPModerationStatusType.Approved : SPModerationStatusType.Pending)).ToString(CultureInfo.InvariantCulture));
                if (!changes.ContainsKey("ContentTypeId"))
                    SetStored("ContentTypeId", ContentTypeId.ToString());
                SPXml.Child(ParentList.Xml, "Items").Add(Element);
                isNew = false;
            }
            else if (newVersion && ParentList.EnableVersioning
                && !changes.Keys.All(k => k == "_ModerationStatus" || k == "_ModerationComments"))
            {
                KeepVersion();
                string label = RawValue("_UIVersionString");
                // The major number always steps here, from 2.0 to 3.0, even on a list with
                // EnableMinorVersions, where SharePoint would record a minor version.
                SetStored("_UIVersionString", NextVersion(label, false));
                if (ParentList.EnableModeration && !changes.ContainsKey("_ModerationStatus"))
                    SetStored("_ModerationStatus", ((int)SPModerationStatusType.Pending).ToString(CultureInfo.InvariantCulture));
            }
            if (touch || added)
            {
                if (!changes.ContainsKey("Modified"))
                    SetStored("Modified", SPFieldDateTime.FormatStored(now));
                if (!changes.ContainsKey("Editor"))
                    SetStored("Editor", user);
            }
            foreach (KeyValuePair<string, string> change in changes)
            {
                if (change.Key == "FileLeafRef")
                    Element.SetAttributeValue("Name", change.Value);
                else
                    SetStored(change.Key, change.Value);
            }
            changes.Clear();
            SPFarm.Local.Save();

            error = null;
            RaiseItemEvent(added ? "ItemAdded" : "ItemUpdated", ref error);
        }

        /// <summary>Refuses values of columns with EnforceUniqueValues that another item of the list has.</summary>
        private void CheckUniqueValues()
        {
            foreach (KeyValuePair<string, string> change in changes)
            {
                if (string.IsNullOrEmpty(change.Value))
                    continue;
                SPField column = Fields.Cast<SPField>().FirstOrDefault(f => f.InternalName == change.Key);
                if (column == null || !column.EnforceUniqueValues)
                    continue;
                if (ParentList.ItemElements().Any(i => i != Element
                    && string.Equals(Stored(i, change.Key), change.Value, StringComparison.OrdinalIgnoreCase)))
                    throw new SPDuplicateValuesFoundException("The column " + column.Title + " already has the value " + change.Value + " in another item.");
            }
        }

        internal void SetStored(string name, string value)
        {
            XElement element = Element.Elements("Value").FirstOrDefault(v => (string)v.Attribute("Name") == name);
            if (value == null)
            {
                if (element != null)
                    element.Remove();
                return;
            }
            if (element == null)
                Element.Add(new XElement("Value", new XAttribute("Name", name), value));
            else
                element.Value = value;
        }

        /// <summary>Copies the current values into a &lt;Version&gt; element.</summary>
        internal void KeepVersion()
        {
            var version = new XElement("Version",
                new XAttribute("Label", RawValue("_UIVersionString")),
                new XAttribute("Created", Stored(Element, "Modified") ?? Stored(Element, "Created") ?? string.Empty),
                new XAttribute("CreatedBy", Stored(Element, "Editor") ?? Stored(Element, "Author") ?? string.Empty),
                Element.Elements("Value").Select(v => new XElement(v)));
            Element.Add(version);
        }

        internal static string NextVersion(string label, bool minor)
        {
            string[] parts = (label ?? "1.0").Split('.');
            int major = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int minorNumber = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            return minor ? major + "." + (minorNumber + 1) : (major + 1) + ".0";
        }

        public void Delete()
        {
            string error = null;
            RaiseItemEvent("ItemDeleting", ref error);
            if (error != null)
                throw new SPException(error);
            if (FileSystemObjectType == SPFileSystemObjectType.Folder)
            {
                string path = SPXml.CombineUrl(SPXml.Get(Element, "Folder", string.Empty), Name).Trim('/');
                foreach (XElement child in ParentList.ItemElements().Where(i =>
                    SPSite.IsUnder("/" + SPXml.Get(i, "Folder", string.Empty), "/" + path)).ToList())
                    child.Remove();
            }
            Element.Remove();
            ParentList.Xml.SetAttributeValue("LastItemDeletedDate", SPFieldDateTime.FormatStored(DateTime.Now));
            SPFarm.Local.Save();
            error = null;
            RaiseItemEvent("ItemDeleted", ref error);
        }

        /// <summary>Deletes the item (the stand-in keeps no recycle bin); returns the item's unique id.</summary>
        public Guid Recycle()
        {
            Guid id = UniqueId;
            Delete();
            return id;
        }

        /// <summary>Raises the list's item event receivers: eventName is ItemAdding, ItemAdded, ItemUpdating,
        /// ItemUpdated, ItemDeleting or ItemDeleted; a message set by an "-ing" event cancels the change.
        /// Written by the security area.</summary>
        partial void RaiseItemEvent(string eventName, ref string errorMessage);

        public override string ToString()
        {
            return Title;
        }
    }
}
