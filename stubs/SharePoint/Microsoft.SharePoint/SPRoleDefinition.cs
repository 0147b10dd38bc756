// Stand-in for Microsoft.SharePoint.SPRoleDefinition, which no registry serves: a permission level of a site
// collection (<RoleDefinition> element).
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleDefinition
    {
        SPWeb web;

        /// <summary>A new role definition, added to a web's RoleDefinitions with Add.</summary>
        public SPRoleDefinition()
        {
            Xml = new XElement("RoleDefinition", new XAttribute("Type", SPRoleType.None), new XAttribute("BasePermissions", SPBasePermissions.EmptyMask));
        }

        internal SPRoleDefinition(XElement xml, SPWeb web)
        {
            Xml = xml;
            this.web = web;
        }

        internal XElement Xml { get; private set; }

        internal void Attach(XElement xml, SPWeb parent)
        {
            Xml = xml;
            web = parent;
        }

        public int Id { get { return SecurityXml.GetInt(Xml, "ID"); } }

        public string Name
        {
            get { return SecurityXml.Get(Xml, "Name", string.Empty); }
            set { SecurityXml.Set(Xml, "Name", value); }
        }

        public string Description
        {
            get { return SecurityXml.Get(Xml, "Description", string.Empty); }
            set { SecurityXml.Set(Xml, "Description", value); }
        }

        public SPRoleType Type { get { return SecurityXml.GetEnum(Xml, "Type", SPRoleType.None); } }

        public SPBasePermissions BasePermissions
        {
            get { return SecurityXml.GetEnum(Xml, "BasePermissions", SPBasePermissions.EmptyMask); }
            set { SecurityXml.Set(Xml, "BasePermissions", value.ToString()); }
        }

        public int Order
        {
            get { return SecurityXml.GetInt(Xml, "Order"); }
            set { SecurityXml.Set(Xml, "Order", value); }
        }

        public bool Hidden { get { return SecurityXml.GetBool(Xml, "Hidden") || Type == SPRoleType.Guest; } }

        public SPWeb ParentWeb { get { return web; } }

        public void Update() { SecurityXml.Save(); }

        public override bool Equals(object obj)
        {
            SPRoleDefinition other = obj as SPRoleDefinition;
            return other != null && (other.Xml == Xml || (other.Id != 0 && other.Id == Id));
        }

        public override int GetHashCode() { return Id; }

        public override string ToString() { return Name; }
    }
}
