// Stand-in for Microsoft.SharePoint.SPFileCollection, which no registry serves: the files of a folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFileCollection : SPBaseCollection
    {
        private readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        private List<SPFile> All()
        {
            if (folder.List != null)
                return folder.List.ItemElements()
                    .Where(i => SPXml.GetInt(i, "FSObjType") == 0 && SPXml.Get(i, "Folder", string.Empty) == folder.ListPath)
                    .Select(i => new SPFile(folder.ParentWeb, folder.List, i)).ToList();
            return folder.Xml.Elements("File").Select(f => new SPFile(folder.ParentWeb, null, null, f, false)).ToList();
        }

        public override int Count { get { return All().Count; } }

        public SPFile this[int index] { get { return All()[index]; } }

        public SPFile this[string urlOfFile]
        {
            get
            {
                SPFile file = All().FirstOrDefault(f => string.Equals(f.Name, urlOfFile, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(f.Url, urlOfFile, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(f.ServerRelativeUrl, urlOfFile, StringComparison.OrdinalIgnoreCase));
                if (file == null)
                    throw new ArgumentException("The file " + urlOfFile + " does not exist.");
                return file;
            }
        }

        public SPFile Add(string urlOfFile, byte[] file)
        {
            return Add(urlOfFile, file, false);
        }

        public SPFile Add(string urlOfFile, Stream file, bool overwrite)
        {
            var buffer = new MemoryStream();
            file.CopyTo(buffer);
            return Add(urlOfFile, buffer.ToArray(), overwrite);
        }

        /// <summary>Adds a file with the content (a library item in a library); an existing one is replaced when
        /// overwrite is set.</summary>
        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            // Only the name after the last '/' is used, so a URL that points into another folder
            // still adds the file to this collection's folder and matches an existing file by name
            // alone; SharePoint places the file at the folder the URL names.
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            SPFile existing = All().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                if (!overwrite)
                    throw new SPException("A file with the name " + existing.Url + " already exists.");
                existing.SaveBinary(file);
                if (existing.Item != null)
                    existing.Item.Update();
                return existing;
            }
            if (folder.List != null)
            {
                SPListItem item = folder.List.AddItem(folder.ServerRelativeUrl, SPFileSystemObjectType.File, name);
                SPXml.Child(item.Element, "File").Add(new XElement("Content", Convert.ToBase64String(file ?? new byte[0])));
                item.Update();
                var added = new SPFile(folder.ParentWeb, folder.List, item.Element);
                // A library that requires check-out keeps a new file checked out to the one who added it.
                if (folder.List.ForceCheckout)
                    added.CheckOut();
                return added;
            }
            var created = new XElement("File", new XAttribute("Name", name), new XAttribute("UniqueId", Guid.NewGuid()),
                new XElement("Content", Convert.ToBase64String(file ?? new byte[0])));
            folder.Xml.Add(created);
            SPFarm.Local.Save();
            return new SPFile(folder.ParentWeb, null, null, created, false);
        }

        public void Delete(string urlOfFile)
        {
            this[urlOfFile].Delete();
        }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }
    }
}
