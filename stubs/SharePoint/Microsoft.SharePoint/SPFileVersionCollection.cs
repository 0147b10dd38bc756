// Stand-in for Microsoft.SharePoint.SPFileVersionCollection, which no registry serves: the earlier versions of a
// file, oldest first.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFileVersionCollection : SPBaseCollection
    {
        private readonly SPFile file;

        internal SPFileVersionCollection(SPFile file)
        {
            this.file = file;
        }

        private List<SPFileVersion> All()
        {
            return file.Xml == null ? new List<SPFileVersion>() : file.Xml.Elements("FileVersion").Select(v => new SPFileVersion(file, v)).ToList();
        }

        public override int Count { get { return All().Count; } }

        public SPFileVersion this[int index] { get { return All()[index]; } }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }
    }
}
