// Stand-in for Microsoft.SharePoint.SPFileCollection (List Transfer's calls): adding a file with a check-in comment,
// and with its authors and times; replacing a file of a versioned library keeps the replaced content as a version.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFileCollection
    {
        /// <summary>
        /// checkRequiredFields is ignored in this stub, so no required-field check is made.
        /// SharePoint checks the item's required fields when it is true.
        /// </summary>
        public SPFile Add(string urlOfFile, Stream file, bool overwrite, string checkInComment, bool checkRequiredFields)
        {
            var buffer = new MemoryStream();
            file.CopyTo(buffer);
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            SPFile existing = All().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            SPFile added;
            if (existing != null && overwrite && existing.Item != null && folder.List.EnableVersioning)
            {
                SPListItem item = existing.Item;
                string label = existing.UIVersionLabel;
                existing.KeepContentAsVersion(label, existing.CheckInComment);
                item.KeepVersion();
                item.SetStored("_UIVersionString", SPListItem.NextVersion(label, folder.List.EnableMinorVersions));
                item.SetStored("Modified", SPFieldDateTime.FormatStored(DateTime.Now));
                item.SetStored("Editor", folder.ParentWeb.CurrentUserLookupValue());
                existing.SaveBinary(buffer.ToArray());
                added = existing;
            }
            else
                added = Add(urlOfFile, buffer.ToArray(), overwrite);
            if (added.Item != null)
            {
                added.Item.SetStored("_CheckinComment", checkInComment ?? string.Empty);
                SPFarm.Local.Save();
            }
            return added;
        }

        /// <summary>
        /// The properties table is ignored in this stub; only the authors, times and comment reach
        /// the item. SharePoint writes those properties into the new file's metadata.
        /// </summary>
        public SPFile Add(string urlOfFile, Stream file, Hashtable properties, SPUser createdBy, SPUser modifiedBy,
            DateTime timeCreated, DateTime timeLastModified, string checkInComment, bool overwrite)
        {
            SPFile added = Add(urlOfFile, file, overwrite, checkInComment, false);
            SPListItem item = added.Item;
            if (item != null)
            {
                item.SetStored("Author", createdBy.ID.ToString(CultureInfo.InvariantCulture) + ";#" + createdBy.Name);
                item.SetStored("Editor", modifiedBy.ID.ToString(CultureInfo.InvariantCulture) + ";#" + modifiedBy.Name);
                item.SetStored("Created", SPFieldDateTime.FormatStored(timeCreated));
                item.SetStored("Modified", SPFieldDateTime.FormatStored(timeLastModified));
                SPFarm.Local.Save();
            }
            return added;
        }
    }
}
