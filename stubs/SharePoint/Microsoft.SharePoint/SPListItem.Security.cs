// Stand-in for Microsoft.SharePoint.SPListItem, which no registry serves: the item as a securable object, in the
// area of sp-security.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItem
    {
        internal override XElement SecurableXml { get { return Element; } }

        internal override SPSecurableObject SecurableParent { get { return ParentList; } }

        internal override SPWeb SecurableWeb { get { return ParentList.ParentWeb; } }
    }
}
