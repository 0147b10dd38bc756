// Stand-in for Microsoft.SharePoint.SPList, which no registry serves: the list as a securable object, in the
// area of sp-security.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPList : SPSecurableObject
    {
        internal override XElement SecurableXml { get { return Xml; } }

        internal override SPSecurableObject SecurableParent { get { return ParentWeb; } }

        internal override SPWeb SecurableWeb { get { return ParentWeb; } }

        public SPEventReceiverDefinitionCollection EventReceivers { get { return new SPEventReceiverDefinitionCollection(Xml); } }
    }
}
