// Stand-in for Microsoft.SharePoint.WebPartPages.SPLimitedWebPartCollection, which no registry serves:
// the web parts a SPLimitedWebPartManager read from its page, by index or by ID.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class SPLimitedWebPartCollection : IEnumerable
    {
        private readonly List<System.Web.UI.WebControls.WebParts.WebPart> parts = new List<System.Web.UI.WebControls.WebParts.WebPart>();

        internal SPLimitedWebPartCollection(IEnumerable<System.Web.UI.WebControls.WebParts.WebPart> webParts)
        {
            parts.AddRange(webParts);
        }

        public int Count
        {
            get { return parts.Count; }
        }

        public System.Web.UI.WebControls.WebParts.WebPart this[int index]
        {
            get { return parts[index]; }
        }

        public System.Web.UI.WebControls.WebParts.WebPart this[string id]
        {
            get { return parts.Find(p => p.ID == id); }
        }

        public IEnumerator GetEnumerator()
        {
            return parts.GetEnumerator();
        }
    }
}
