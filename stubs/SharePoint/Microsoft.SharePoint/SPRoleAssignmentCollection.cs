// Stand-in for Microsoft.SharePoint.SPRoleAssignmentCollection, which no registry serves: the role assignments
// of a securable object (its own, or its first unique ancestor's when it inherits).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleAssignmentCollection : SPBaseCollection, IEnumerable<SPRoleAssignment>
    {
        readonly SPSecurableObject owner;

        internal SPRoleAssignmentCollection(SPSecurableObject owner) { this.owner = owner; }

        SPSecurableObject Scope { get { return owner.FirstUniqueAncestor; } }

        IEnumerable<XElement> Elements
        {
            get { return SecurityXml.Children(Scope.SecurableXml, "RoleAssignments", "RoleAssignment"); }
        }

        List<SPRoleAssignment> Items
        {
            get
            {
                SPSecurableObject scope = Scope;
                return Elements.Select(e => new SPRoleAssignment(e, scope)).ToList();
            }
        }

        public override int Count { get { return Elements.Count(); } }

        public SPRoleAssignment this[int index] { get { return Items[index]; } }

        public SPRoleAssignment GetAssignmentByPrincipal(SPPrincipal principal)
        {
            if (principal == null) throw new ArgumentNullException("principal");
            SPRoleAssignment found = Items.FirstOrDefault(a => a.PrincipalId == principal.ID);
            if (found == null) throw new ArgumentException("The principal has no role assignment on this object.");
            return found;
        }

        XElement OwnContainer()
        {
            if (!owner.HasUniqueRoleAssignments)
                throw new SPException("This operation is not allowed on an object that inherits permissions.");
            return SecurityXml.Child(owner.SecurableXml, "RoleAssignments");
        }

        public void Add(SPRoleAssignment roleAssignment)
        {
            XElement container = OwnContainer();
            SPPrincipal principal = roleAssignment.ResolveMember(owner.SecurableWeb);
            XElement e = container.Elements("RoleAssignment").FirstOrDefault(x => SecurityXml.GetInt(x, "Principal") == principal.ID);
            List<SPRoleDefinition> definitions = roleAssignment.RoleDefinitionBindings.Items.ToList();
            if (e == null)
            {
                e = new XElement("RoleAssignment", new XAttribute("Principal", principal.ID));
                container.Add(e);
            }
            else
            {
                var existing = new SPRoleAssignment(e, owner);
                definitions.InsertRange(0, existing.RoleDefinitionBindings.Items);
            }
            var merged = new SPRoleAssignment(principal);
            foreach (SPRoleDefinition def in definitions) merged.RoleDefinitionBindings.Add(def);
            merged.Attach(e, owner);
            SecurityXml.Save();
        }

        public void Add(SPPrincipal principal)
        {
            Add(new SPRoleAssignment(principal));
        }

        /// <summary>
        /// In this stub the integer is a principal ID, so this does the same as RemoveById. In
        /// SharePoint, Remove(int) takes the index of an assignment within the collection, and the
        /// public RemoveById is the form that takes a principal ID.
        /// </summary>
        public void Remove(int principalId)
        {
            RemoveById(principalId);
        }

        public void Remove(SPPrincipal principal)
        {
            RemoveById(principal.ID);
        }

        internal void RemoveById(int id)
        {
            OwnContainer().Elements("RoleAssignment").Where(x => SecurityXml.GetInt(x, "Principal") == id).Remove();
            SecurityXml.Save();
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPRoleAssignment> IEnumerable<SPRoleAssignment>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
