// Stand-in for Microsoft.SharePoint.SPRoleAssignment, which no registry serves: the permission levels of one
// principal on a securable object (<RoleAssignment Principal> element with <Binding RoleDefinition/> children).
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleAssignment
    {
        SPPrincipal member;
        SPRoleDefinitionBindingCollection bindings;
        readonly string pendingLogin, pendingEmail, pendingName, pendingNotes;

        public SPRoleAssignment(SPPrincipal principal)
        {
            member = principal;
            bindings = new SPRoleDefinitionBindingCollection();
        }

        /// <summary>An assignment for a user that is added to the site collection when the assignment is added.</summary>
        public SPRoleAssignment(string loginName, string email, string name, string notes)
        {
            pendingLogin = loginName;
            pendingEmail = email;
            pendingName = name;
            pendingNotes = notes;
            bindings = new SPRoleDefinitionBindingCollection();
        }

        internal SPRoleAssignment(XElement xml, SPSecurableObject parent)
        {
            Xml = xml;
            Parent = parent;
        }

        internal XElement Xml { get; private set; }

        internal SPSecurableObject Parent { get; private set; }

        internal int PrincipalId { get { return Xml != null ? SecurityXml.GetInt(Xml, "Principal") : member.ID; } }

        public SPPrincipal Member
        {
            get
            {
                if (member == null && Xml != null) member = SPPrincipalStore.FindPrincipal(Parent.SecurableWeb, PrincipalId);
                return member;
            }
        }

        public SPRoleDefinitionBindingCollection RoleDefinitionBindings
        {
            get
            {
                if (bindings == null)
                {
                    SPRoleDefinitionCollection definitions = new SPRoleDefinitionCollection(Parent.SecurableWeb);
                    bindings = new SPRoleDefinitionBindingCollection(Xml.Elements("Binding")
                        .Select(b => SecurityXml.GetInt(b, "RoleDefinition"))
                        .Select(id => definitions.Cast<SPRoleDefinition>().FirstOrDefault(d => d.Id == id))
                        .Where(d => d != null));
                }
                return bindings;
            }
        }

        public void ImportRoleDefinitionBindings(SPRoleDefinitionBindingCollection roleDefinitionBindings)
        {
            foreach (SPRoleDefinition def in roleDefinitionBindings) RoleDefinitionBindings.Add(def);
        }

        /// <summary>Resolves the principal on the web of the object the assignment is added to.</summary>
        internal SPPrincipal ResolveMember(SPWeb web)
        {
            if (member == null && pendingLogin != null)
                member = SPPrincipalStore.EnsureUser(web, pendingLogin, pendingEmail, pendingName, pendingNotes);
            return member;
        }

        internal void Attach(XElement xml, SPSecurableObject parent)
        {
            Xml = xml;
            Parent = parent;
            WriteBindings();
        }

        void WriteBindings()
        {
            Xml.Elements("Binding").Remove();
            foreach (SPRoleDefinition def in RoleDefinitionBindings)
                Xml.Add(new XElement("Binding", new XAttribute("RoleDefinition", def.Id)));
        }

        public void Update()
        {
            if (Xml == null) throw new SPException("The role assignment has not been added to an object.");
            WriteBindings();
            SecurityXml.Save();
        }
    }
}
