// Stand-in for Microsoft.SharePoint.SPRoleDefinitionBindingCollection, which no registry serves: the permission
// levels bound to one role assignment.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleDefinitionBindingCollection : SPBaseCollection, IEnumerable<SPRoleDefinition>
    {
        readonly List<SPRoleDefinition> items = new List<SPRoleDefinition>();

        public SPRoleDefinitionBindingCollection() { }

        internal SPRoleDefinitionBindingCollection(IEnumerable<SPRoleDefinition> definitions) { items.AddRange(definitions); }

        internal List<SPRoleDefinition> Items { get { return items; } }

        public override int Count { get { return items.Count; } }

        public SPRoleDefinition this[int index] { get { return items[index]; } }

        public void Add(SPRoleDefinition roleDefinition)
        {
            if (!Contains(roleDefinition)) items.Add(roleDefinition);
        }

        public bool Contains(SPRoleDefinition roleDefinition)
        {
            return items.Any(d => d.Equals(roleDefinition));
        }

        public void Remove(SPRoleDefinition roleDefinition)
        {
            items.RemoveAll(d => d.Equals(roleDefinition));
        }

        public void Remove(int index) { items.RemoveAt(index); }

        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator<SPRoleDefinition> IEnumerable<SPRoleDefinition>.GetEnumerator() { return items.GetEnumerator(); }
    }
}
