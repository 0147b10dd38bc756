// Stand-in for Microsoft.SharePoint.Navigation (SPNavigation, SPNavigationNode), which no registry serves: a
// web's Quick Launch and top navigation bar, read from its <Navigation> element (see Security.cs).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Navigation
{
    public partial class SPNavigation
    {
        readonly XElement web;

        internal SPNavigation(XElement web) { this.web = web; }

        XElement Bar(string name) { return SecurityXml.Child(SecurityXml.Child(web, "Navigation"), name); }

        public List<SPNavigationNode> QuickLaunch { get { return Bar("QuickLaunch").Elements("Node").Select(e => new SPNavigationNode(e)).ToList(); } }

        public List<SPNavigationNode> TopNavigationBar { get { return Bar("TopNavigationBar").Elements("Node").Select(e => new SPNavigationNode(e)).ToList(); } }
    }

    public partial class SPNavigationNode
    {
        internal SPNavigationNode(XElement xml) { Xml = xml; }

        internal XElement Xml { get; }

        public int Id { get { return SecurityXml.GetInt(Xml, "ID"); } }

        public string Title { get { return SecurityXml.Get(Xml, "Title", string.Empty); } }

        public string Url { get { return SecurityXml.Get(Xml, "Url", string.Empty); } }

        public List<SPNavigationNode> Children { get { return Xml.Elements("Node").Select(e => new SPNavigationNode(e)).ToList(); } }
    }
}
