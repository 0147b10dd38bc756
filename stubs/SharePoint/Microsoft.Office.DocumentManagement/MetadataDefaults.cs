// Stand-in for Microsoft.Office.DocumentManagement.MetadataDefaults, which no registry serves: the column default values
// that a document library sets per folder ("location-based defaults").
//
// They are kept in the farm file under the list's element:
//   <MetadataDefaults>
//     <Folder Url="/sites/a/Shared Documents/Contracts">        server-relative URL of the folder
//       <Default Field="Department">Legal</Default>             by the column's internal name
//     </Folder>
//   </MetadataDefaults>
// A folder without its own default for a column takes that of the nearest folder above it in the library.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace Microsoft.Office.DocumentManagement
{
    public partial class MetadataDefaults
    {
        private readonly SPList list;

        public MetadataDefaults(SPList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            this.list = list;
        }

        /// <summary>The default of the column at the folder, inherited from the folders above it; null when none is set.</summary>
        public string GetFieldDefault(SPFolder folder, string fieldName)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            return GetFieldDefault(folder.ServerRelativeUrl, fieldName);
        }

        /// <summary>The default of the column at the folder with this server-relative URL, inherited from the folders above it.</summary>
        public string GetFieldDefault(string folderUrl, string fieldName)
        {
            XElement defaults = this.list.Xml.Element("MetadataDefaults");
            if (defaults == null)
            {
                return null;
            }
            string root = this.list.RootFolder.ServerRelativeUrl.TrimEnd('/');
            string url = (folderUrl ?? string.Empty).TrimEnd('/');
            while (url.Length >= root.Length)
            {
                XElement value = defaults.Elements("Folder")
                    .Where(f => string.Equals(((string)f.Attribute("Url") ?? string.Empty).TrimEnd('/'), url, StringComparison.OrdinalIgnoreCase))
                    .Elements("Default")
                    .FirstOrDefault(d => (string)d.Attribute("Field") == fieldName);
                if (value != null)
                {
                    return value.Value;
                }
                int slash = url.LastIndexOf('/');
                if (slash < 0)
                {
                    break;
                }
                url = url.Substring(0, slash);
            }
            return null;
        }
    }
}
