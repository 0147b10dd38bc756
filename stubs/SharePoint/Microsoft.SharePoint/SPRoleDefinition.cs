// Stand-in for Microsoft.SharePoint.SPRoleDefinition, which no registry serves: a permission level of a site
// collection (<RoleDefinition> element).
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleDefinition
    {
        readonly SPWeb web;

        internal SPRoleDefinition(XElement xml, SPWeb web)
        {
            Xml = xml;
            this.web = web;
        }

        internal XElement Xml { get; }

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

        public bool Hidden { get { return SecurityXml.GetBool(Xml, "Hidden") || Type == SPRoleType.Guest; } }

        public override bool Equals(object obj)
        {
            SPRoleDefinition other = obj as SPRoleDefinition;
            return other != null && (other.Xml == Xml || (other.Id != 0 && other.Id == Id));
        }

        public override int GetHashCode() { return Id; }

        public override string ToString() { return Name; }
    }
}
