// Stand-in for Microsoft.SharePoint.SPAttachmentCollection, which no registry serves: the attachments of an item
// (<Attachment Name>base64</Attachment>); their URLs are "Lists/X/Attachments/ID/name".
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPAttachmentCollection : SPBaseCollection
    {
        private readonly SPListItem item;

        internal SPAttachmentCollection(SPListItem item)
        {
            this.item = item;
        }

        public override int Count { get { return item.Element.Elements("Attachment").Count(); } }

        public string this[int index]
        {
            get { return SPXml.Get(item.Element.Elements("Attachment").ElementAt(index), "Name"); }
        }

        /// <summary>The server-relative URL that the attachments' names follow, ending with "/".</summary>
        public string UrlPrefix
        {
            get { return SPXml.CombineUrl(item.ParentList.RootFolderUrl, "Attachments/" + item.ID) + "/"; }
        }

        public void Add(string leafName, byte[] data)
        {
            XElement existing = Find(leafName);
            if (existing != null)
                throw new SPException("A file with the name " + leafName + " already exists.");
            item.Element.Add(new XElement("Attachment", new XAttribute("Name", leafName), Convert.ToBase64String(data ?? new byte[0])));
            // For an item that is already stored, the farm is saved at once, here and in Delete;
            // in SharePoint, attachment changes are committed only when the item's Update is
            // called.
            if (!item.IsNew)
                SPFarm.Local.Save();
        }

        public void Delete(string leafName)
        {
            XElement existing = Find(leafName);
            if (existing != null)
                existing.Remove();
            if (!item.IsNew)
                SPFarm.Local.Save();
        }

        internal XElement Find(string leafName)
        {
            return item.Element.Elements("Attachment").FirstOrDefault(a => string.Equals(SPXml.Get(a, "Name"), leafName, StringComparison.OrdinalIgnoreCase));
        }

        public override IEnumerator GetEnumerator()
        {
            return item.Element.Elements("Attachment").Select(a => SPXml.Get(a, "Name")).ToList().GetEnumerator();
        }
    }
}
