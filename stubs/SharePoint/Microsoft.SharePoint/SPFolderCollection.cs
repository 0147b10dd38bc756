// Stand-in for Microsoft.SharePoint.SPFolderCollection, which no registry serves: the sub folders of a folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFolderCollection : SPBaseCollection
    {
        private readonly SPFolder folder;

        internal SPFolderCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        private List<SPFolder> All()
        {
            if (folder.List != null)
            {
                var items = folder.List.ItemElements()
                    .Where(i => SPXml.GetInt(i, "FSObjType") == 1 && SPXml.Get(i, "Folder", string.Empty) == folder.ListPath)
                    .Select(i => SPFolder.ForItem(folder.List, i)).ToList();
                // A library's root folder holds its Forms folder too (no list item), as SharePoint's does.
                if (folder.IsListRoot && folder.List.BaseType == SPBaseType.DocumentLibrary)
                    items.Add(SPFolder.ForForms(folder.List));
                return items;
            }
            var folders = folder.Xml.Elements("Folder").Select(f => SPFolder.ForWeb(folder.ParentWeb, f)).ToList();
            if (folder.Xml == folder.ParentWeb.Xml)
                folders.AddRange(folder.ParentWeb.Lists.Cast<SPList>().Select(l => l.RootFolder));
            return folders;
        }

        public override int Count { get { return All().Count; } }

        public SPFolder this[int index] { get { return All()[index]; } }

        public SPFolder this[string urlOfFolder]
        {
            get
            {
                SPFolder found = All().FirstOrDefault(f => string.Equals(f.Name, urlOfFolder, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(f.Url, urlOfFolder, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(f.ServerRelativeUrl, urlOfFolder, StringComparison.OrdinalIgnoreCase));
                if (found == null)
                    throw new ArgumentException("The folder " + urlOfFolder + " does not exist.");
                return found;
            }
        }

        /// <summary>Creates a folder (a name, or a URL under this folder); in a list it is a folder item.</summary>
        public SPFolder Add(string strUrl)
        {
            // Only the last segment of strUrl is kept, so the folder is always made directly under
            // this folder, whereas SharePoint creates the folder at the URL it is given.
            string name = strUrl.TrimEnd('/');
            if (name.Contains("/"))
                name = name.Substring(name.LastIndexOf('/') + 1);
            if (folder.List != null)
            {
                SPListItem item = folder.List.AddItem(folder.ServerRelativeUrl, SPFileSystemObjectType.Folder, name);
                item["Title"] = name;
                item.Update();
                return SPFolder.ForItem(folder.List, item.Element);
            }
            var created = new XElement("Folder", new XAttribute("Name", name), new XAttribute("UniqueId", Guid.NewGuid()));
            folder.Xml.Add(created);
            SPFarm.Local.Save();
            return SPFolder.ForWeb(folder.ParentWeb, created);
        }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }
    }
}
