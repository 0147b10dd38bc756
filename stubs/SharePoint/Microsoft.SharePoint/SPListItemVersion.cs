// Stand-in for Microsoft.SharePoint.SPListItemVersion, which no registry serves: a version of an item's values
// (the current one, or an earlier <Version> element).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItemVersion
    {
        private readonly SPListItem item;
        private readonly XElement version;

        internal SPListItemVersion(SPListItem item, XElement version)
        {
            this.item = item;
            this.version = version;
        }

        public SPListItem ListItem { get { return item; } }

        public string VersionLabel
        {
            get { return version == null ? item.RawValue("_UIVersionString") : SPXml.Get(version, "Label"); }
        }

        public int VersionId
        {
            get
            {
                string[] parts = VersionLabel.Split('.');
                return int.Parse(parts[0]) * 512 + (parts.Length > 1 ? int.Parse(parts[1]) : 0);
            }
        }

        public DateTime Created
        {
            get
            {
                string created = version == null ? item.RawValue("Modified") : SPXml.Get(version, "Created");
                return SPFieldDateTime.ParseDate(created) ?? DateTime.MinValue;
            }
        }

        public SPFieldUserValue CreatedBy
        {
            get
            {
                string by = version == null ? item.RawValue("Editor") : SPXml.Get(version, "CreatedBy");
                return new SPFieldUserValue(item.Web, by);
            }
        }

        public SPModerationStatusType Level
        {
            get
            {
                string status = version == null ? item.RawValue("_ModerationStatus") : SPListItem.Stored(version, "_ModerationStatus");
                // Level here gives the item's moderation status, or Approved when none is stored
                // or it is not a number; in SharePoint, SPListItemVersion.Level is the version's
                // publishing level, an SPFileLevel.
                int value;
                return int.TryParse(status, out value) ? (SPModerationStatusType)value : SPModerationStatusType.Approved;
            }
        }

        public SPFieldCollection Fields { get { return item.Fields; } }

        public object this[string fieldName]
        {
            get
            {
                if (version == null)
                    return item[fieldName];
                SPField field = item.Fields.Find(fieldName);
                string stored = SPListItem.Stored(version, field == null ? fieldName : field.InternalName);
                return field == null ? stored : field.GetFieldValue(stored) ?? stored;
            }
        }
    }
}
