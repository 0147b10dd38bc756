// Stand-in for Microsoft.SharePoint.Navigation, which no registry serves: the product imports the namespace and
// uses none of its types; a navigation node (a <Node Title Url> of a web's <Navigation>) is the one type kept.
using System.Xml.Linq;

namespace Microsoft.SharePoint.Navigation
{
    public partial class SPNavigationNode
    {
        readonly XElement xml;

        internal SPNavigationNode(XElement xml) { this.xml = xml; }

        public string Title { get { return SecurityXml.Get(xml, "Title", string.Empty); } }

        public string Url { get { return SecurityXml.Get(xml, "Url", string.Empty); } }
    }
}
