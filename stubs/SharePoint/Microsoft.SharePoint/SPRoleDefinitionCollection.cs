// Stand-in for Microsoft.SharePoint.SPRoleDefinitionCollection, which no registry serves: the permission levels
// of a site collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleDefinitionCollection : SPBaseCollection, IEnumerable<SPRoleDefinition>
    {
        readonly SPWeb web;

        internal SPRoleDefinitionCollection(SPWeb web) { this.web = web; }

        List<SPRoleDefinition> Items
        {
            get { return SPPrincipalStore.RoleDefinitionElements(web).Select(e => new SPRoleDefinition(e, web)).ToList(); }
        }

        public override int Count { get { return Items.Count; } }

        public SPRoleDefinition this[int index] { get { return Items[index]; } }

        public SPRoleDefinition this[string name]
        {
            get
            {
                SPRoleDefinition def = Items.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
                if (def == null) throw new SPException("Permission level cannot be found.");
                return def;
            }
        }

        public SPRoleDefinition GetById(int id)
        {
            SPRoleDefinition def = Items.FirstOrDefault(d => d.Id == id);
            if (def == null) throw new SPException("Permission level cannot be found.");
            return def;
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPRoleDefinition> IEnumerable<SPRoleDefinition>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
