// Stand-in for Microsoft.SharePoint.SPListItemVersionCollection, which no registry serves: an item's versions,
// the current one first.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItemVersionCollection : SPBaseCollection
    {
        private readonly SPListItem item;

        internal SPListItemVersionCollection(SPListItem item)
        {
            this.item = item;
        }

        private List<SPListItemVersion> All()
        {
            var versions = new List<SPListItemVersion> { new SPListItemVersion(item, null) };
            versions.AddRange(item.Element.Elements("Version").Reverse().Select(v => new SPListItemVersion(item, v)));
            return versions;
        }

        public override int Count { get { return item.Element.Elements("Version").Count() + 1; } }

        public SPListItemVersion this[int index] { get { return All()[index]; } }

        public SPListItemVersion GetVersionFromID(int versionId)
        {
            return All().FirstOrDefault(v => v.VersionId == versionId);
        }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }
    }
}
