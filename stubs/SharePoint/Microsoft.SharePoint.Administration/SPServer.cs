// Stand-in for Microsoft.SharePoint.Administration.SPServer, which no registry serves: a server of the farm
// (<Server Id Name Address> under the farm's <Servers>), with its property bag.
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPServer : SPPersistedObject
    {
        internal SPServer(XElement xml) : base(null, xml) { }

        internal override XElement Container { get { return SecurityXml.Child(SPFarm.Local.Xml, "Servers"); } }

        internal override string ElementName { get { return "Server"; } }

        public string Address { get { return SecurityXml.Get(Xml, "Address", Name); } }
    }
}
