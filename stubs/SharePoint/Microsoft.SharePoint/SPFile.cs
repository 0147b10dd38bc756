// Stand-in for Microsoft.SharePoint.SPFile, which no registry serves: a file of a document library (the <File>
// element of an item), of a web folder (a <File> element there) or an item's attachment; with check-out, check-in,
// versions, publishing and approval.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFile
    {
        public enum SPCheckOutType { Online = 0, Offline = 1, None = 2 }

        public enum SPCheckOutStatus { None = 0, Exclusive = 4 }

        private readonly XElement item;
        private readonly XElement attachment;
        private readonly string missingUrl;

        /// <summary>The file of a library item.</summary>
        internal SPFile(SPWeb web, SPList list, XElement item)
        {
            Web = web;
            List = list;
            this.item = item;
            Xml = SPXml.Child(item, "File");
        }

        /// <summary>A file of a web folder (xml is its File element) or an attachment (xml is its Attachment element).</summary>
        internal SPFile(SPWeb web, SPList list, XElement item, XElement xml, bool isAttachment)
        {
            Web = web;
            List = list;
            this.item = item;
            if (isAttachment)
                attachment = xml;
            else
                Xml = xml;
        }

        private SPFile(SPWeb web, string missingUrl)
        {
            Web = web;
            this.missingUrl = missingUrl;
        }

        /// <summary>The file at a server-relative URL: a library file, an attachment or a file of a web folder.</summary>
        internal static SPFile Find(SPWeb web, string url)
        {
            int slash = url.LastIndexOf('/');
            string folderUrl = slash <= 0 ? "/" : url.Substring(0, slash);
            string name = url.Substring(slash + 1);
            SPList list = web.FindListByUrl(url);
            if (list != null)
            {
                string relative = list.ListRelativeFolder(url);
                if (relative.StartsWith("Attachments/", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = relative.Split('/');
                    int id;
                    if (parts.Length == 3 && int.TryParse(parts[1], out id))
                    {
                        XElement owner = list.ItemElements().FirstOrDefault(i => SPXml.GetInt(i, "ID") == id);
                        XElement found = owner == null ? null : new SPListItem(list, owner).Attachments.Find(parts[2]);
                        if (found != null)
                            return new SPFile(web, list, owner, found, true);
                    }
                    return new SPFile(web, url);
                }
                XElement file = list.ItemElements().FirstOrDefault(i => SPXml.GetInt(i, "FSObjType") == 0
                    && string.Equals(list.ItemServerRelativeUrl(i), url, StringComparison.OrdinalIgnoreCase));
                if (file != null && (list.BaseType == SPBaseType.DocumentLibrary || file.Element("File") != null))
                    return new SPFile(web, list, file);
                return new SPFile(web, url);
            }
            SPFolder folder = SPFolder.Find(web, folderUrl);
            if (folder.Exists && folder.List == null)
            {
                XElement file = folder.Xml.Elements("File").FirstOrDefault(f => string.Equals(SPXml.Get(f, "Name"), name, StringComparison.OrdinalIgnoreCase));
                if (file != null)
                    return new SPFile(web, null, null, file, false);
            }
            return new SPFile(web, url);
        }

        internal XElement Xml { get; private set; }

        internal SPList List { get; private set; }

        public SPWeb Web { get; private set; }

        public bool Exists { get { return Xml != null || attachment != null; } }

        public string Name
        {
            get
            {
                if (attachment != null)
                    return SPXml.Get(attachment, "Name");
                if (item != null)
                    return SPList.ItemLeafName(item);
                if (Xml != null)
                    return SPXml.Get(Xml, "Name");
                return missingUrl.Substring(missingUrl.LastIndexOf('/') + 1);
            }
        }

        public string ServerRelativeUrl
        {
            get
            {
                if (attachment != null)
                    return new SPListItem(List, item).Attachments.UrlPrefix + Name;
                if (item != null)
                    return List.ItemServerRelativeUrl(item);
                if (Xml != null)
                    return SPXml.CombineUrl(Web.ServerRelativeUrl, string.Join("/", Xml.Ancestors("Folder").Reverse().Select(f => SPXml.Get(f, "Name")).Concat(new[] { Name })));
                return missingUrl;
            }
        }

        /// <summary>The URL relative to the web.</summary>
        public string Url
        {
            get { return ServerRelativeUrl.Substring(Web.ServerRelativeUrl.TrimEnd('/').Length).TrimStart('/'); }
        }

        public Guid UniqueId
        {
            get
            {
                if (item != null && attachment == null)
                    return SPXml.GetGuid(item, "UniqueId");
                XElement own = attachment ?? Xml;
                if (own.Attribute("UniqueId") == null)
                    own.SetAttributeValue("UniqueId", Guid.NewGuid());
                return SPXml.GetGuid(own, "UniqueId");
            }
        }

        /// <summary>The library item of the file (null for files outside libraries).</summary>
        public SPListItem Item
        {
            get { return item != null && attachment == null ? new SPListItem(List, item) : null; }
        }

        public SPFolder ParentFolder
        {
            get
            {
                string url = ServerRelativeUrl;
                return SPFolder.Find(Web, url.Substring(0, Math.Max(1, url.LastIndexOf('/'))));
            }
        }

        public long Length
        {
            get { return OpenBinary().LongLength; }
        }

        public string IconUrl
        {
            get
            {
                string extension = Path.GetExtension(Name).TrimStart('.').ToLowerInvariant();
                return "/_layouts/images/ic" + (extension.Length == 0 ? "gen" : extension) + ".gif";
            }
        }

        public Hashtable Properties
        {
            get { return new SPXmlHashtable(Xml ?? attachment); }
        }

        public string ProgID
        {
            get { return Xml == null ? null : SPXml.Get(Xml, "ProgId"); }
        }

        public void Update()
        {
            SPFarm.Local.Save();
        }

        public byte[] OpenBinary()
        {
            if (attachment != null)
                return Convert.FromBase64String(attachment.Value);
            if (Xml == null)
                throw new FileNotFoundException("The file " + missingUrl + " does not exist.");
            XElement content = Xml.Element("Content");
            return content == null ? new byte[0] : Convert.FromBase64String(content.Value);
        }

        /// <summary>
        /// The options are ignored in this stub, and the same bytes as OpenBinary() come back.
        /// SharePoint applies them when it opens the content.
        /// </summary>
        public byte[] OpenBinary(SPOpenBinaryOptions openOptions)
        {
            return OpenBinary();
        }

        public Stream OpenBinaryStream()
        {
            return new MemoryStream(OpenBinary(), false);
        }

        public void SaveBinary(byte[] file)
        {
            if (attachment != null)
                attachment.Value = Convert.ToBase64String(file);
            else
                SPXml.Child(Xml, "Content").Value = Convert.ToBase64String(file);
            SPFarm.Local.Save();
        }

        public int MajorVersion
        {
            get { return int.Parse(UIVersionLabel.Split('.')[0], CultureInfo.InvariantCulture); }
        }

        public int MinorVersion
        {
            get
            {
                string[] parts = UIVersionLabel.Split('.');
                return parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            }
        }

        public string UIVersionLabel
        {
            get { return item != null && attachment == null ? new SPListItem(List, item).RawValue("_UIVersionString") : "1.0"; }
        }

        public SPFileLevel Level
        {
            get
            {
                if (CheckOutType != SPCheckOutType.None)
                    return SPFileLevel.Checkout;
                return MinorVersion == 0 ? SPFileLevel.Published : SPFileLevel.Draft;
            }
        }

        public SPCheckOutType CheckOutType
        {
            get
            {
                string type = Xml == null ? null : SPXml.Get(Xml, "CheckOutType");
                SPCheckOutType value;
                return type != null && Enum.TryParse(type, out value) ? value : SPCheckOutType.None;
            }
        }

        public SPCheckOutStatus CheckOutStatus
        {
            get { return CheckOutType == SPCheckOutType.None ? SPCheckOutStatus.None : SPCheckOutStatus.Exclusive; }
        }

        /// <summary>The stored user value ("id;#name") of the user who has the file checked out.</summary>
        internal string CheckedOutByValue
        {
            get { return Xml == null ? null : SPXml.Get(Xml, "CheckedOutBy"); }
        }

        public SPUser CheckedOutByUser
        {
            get
            {
                string value = CheckedOutByValue;
                return string.IsNullOrEmpty(value) ? null : new SPFieldUserValue(Web, value).User;
            }
        }

        public SPUser CheckedOutBy
        {
            get { return CheckedOutByUser; }
        }

        public string CheckInComment
        {
            get
            {
                return item == null ? string.Empty : SPListItem.Stored(item, "_CheckinComment") ?? string.Empty;
            }
        }

        public SPFileVersionCollection Versions
        {
            get { return new SPFileVersionCollection(this); }
        }

        public void CheckOut()
        {
            if (CheckOutType != SPCheckOutType.None)
                throw new SPException("The file \"" + Url + "\" is checked out for editing by " + CheckedOutByValue + ".");
            Xml.SetAttributeValue("CheckedOutBy", Web.CurrentUserLookupValue());
            Xml.SetAttributeValue("CheckOutType", SPCheckOutType.Online.ToString());
            SPFarm.Local.Save();
        }

        public void UndoCheckOut()
        {
            Xml.SetAttributeValue("CheckedOutBy", null);
            Xml.SetAttributeValue("CheckOutType", null);
            SPFarm.Local.Save();
        }

        public void CheckIn(string comment)
        {
            CheckIn(comment, List != null && List.EnableMinorVersions ? SPCheckinType.MinorCheckIn : SPCheckinType.MajorCheckIn);
        }

        /// <summary>Checks the file in as a new minor or major version (or over the current one), keeping the previous
        /// content as a version; a major check-in in a list with approval waits for approval.</summary>
        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            if (CheckOutType == SPCheckOutType.None && List != null && List.ForceCheckout)
                throw new SPException("The file \"" + Url + "\" is not checked out.");
            var listItem = new SPListItem(List, item);
            string label = UIVersionLabel;
            if (checkinType != SPCheckinType.OverwriteCheckIn && List.EnableVersioning)
            {
                KeepVersion(label, comment);
                listItem.KeepVersion();
                listItem.SetStored("_UIVersionString", SPListItem.NextVersion(label, checkinType == SPCheckinType.MinorCheckIn && List.EnableMinorVersions));
            }
            if (checkinType == SPCheckinType.MajorCheckIn && List.EnableModeration)
                listItem.SetStored("_ModerationStatus", ((int)SPModerationStatusType.Pending).ToString(CultureInfo.InvariantCulture));
            listItem.SetStored("_CheckinComment", comment ?? string.Empty);
            Xml.SetAttributeValue("CheckedOutBy", null);
            Xml.SetAttributeValue("CheckOutType", null);
            SPFarm.Local.Save();
        }

        /// <summary>Makes the current minor version a major one.</summary>
        public void Publish(string comment)
        {
            if (MinorVersion == 0)
                throw new SPException("The file \"" + Url + "\" has no draft version to publish.");
            var listItem = new SPListItem(List, item);
            KeepVersion(UIVersionLabel, comment);
            listItem.SetStored("_UIVersionString", (MajorVersion + 1) + ".0");
            listItem.SetStored("_ModerationStatus", ((int)(List.EnableModeration ? SPModerationStatusType.Pending : SPModerationStatusType.Approved)).ToString(CultureInfo.InvariantCulture));
            listItem.SetStored("_CheckinComment", comment ?? string.Empty);
            SPFarm.Local.Save();
        }

        public void Approve(string comment)
        {
            SetModeration(SPModerationStatusType.Approved, comment);
        }

        public void Deny(string comment)
        {
            SetModeration(SPModerationStatusType.Denied, comment);
        }

        private void SetModeration(SPModerationStatusType status, string comment)
        {
            var listItem = new SPListItem(List, item);
            listItem.SetStored("_ModerationStatus", ((int)status).ToString(CultureInfo.InvariantCulture));
            listItem.SetStored("_ModerationComments", comment ?? string.Empty);
            SPFarm.Local.Save();
        }

        private void KeepVersion(string label, string comment)
        {
            XElement content = Xml.Element("Content");
            Xml.Add(new XElement("FileVersion",
                new XAttribute("Label", label),
                new XAttribute("Created", SPFieldDateTime.FormatStored(DateTime.Now)),
                new XAttribute("CreatedBy", Web.CurrentUserLookupValue()),
                new XAttribute("CheckInComment", comment ?? string.Empty),
                new XElement("Content", content == null ? string.Empty : content.Value)));
        }

        public void Delete()
        {
            if (attachment != null)
                attachment.Remove();
            else if (item != null)
            {
                new SPListItem(List, item).Delete();
                return;
            }
            else
                Xml.Remove();
            SPFarm.Local.Save();
        }

        public override string ToString()
        {
            return Url;
        }
    }
}
