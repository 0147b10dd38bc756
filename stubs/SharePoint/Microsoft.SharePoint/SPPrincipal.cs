// Stand-in for Microsoft.SharePoint.SPPrincipal, which no registry serves: a user or a group of a site collection,
// wrapping its <User> or <Group> element.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public abstract partial class SPPrincipal : SPMember
    {
        internal SPPrincipal(XElement xml, SPWeb web)
        {
            Xml = xml;
            ParentWeb = web;
        }

        internal XElement Xml { get; }

        public SPWeb ParentWeb { get; }

        public override int ID { get { return SecurityXml.GetInt(Xml, "ID"); } }

        public string Name
        {
            get { return SecurityXml.Get(Xml, "Name", string.Empty); }
            set { SecurityXml.Set(Xml, "Name", value); }
        }

        public virtual string LoginName { get { return SecurityXml.Get(Xml, "LoginName", Name); } }

        public override bool Equals(object obj)
        {
            SPPrincipal other = obj as SPPrincipal;
            return other != null && other.Xml == Xml;
        }

        public override int GetHashCode() { return Xml.GetHashCode(); }

        public override string ToString() { return Name; }
    }
}
