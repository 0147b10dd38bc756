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

        public SPRoleDefinition GetByType(SPRoleType roleType)
        {
            SPRoleDefinition def = Items.FirstOrDefault(d => d.Type == roleType);
            if (def == null) throw new SPException("Permission level cannot be found.");
            return def;
        }

        public void Add(SPRoleDefinition role)
        {
            List<SPRoleDefinition> items = Items;
            if (items.Any(d => string.Equals(d.Name, role.Name, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("The permission level name is already in use.");
            XElement container = web.Site.Xml.Element("RoleDefinitions");
            XElement e = new XElement(role.Xml);
            e.SetAttributeValue("ID", Math.Max(1073741924, items.Select(d => d.Id).DefaultIfEmpty(0).Max() + 1));
            container.Add(e);
            role.Attach(e, web);
            SecurityXml.Save();
        }

        public void Delete(int id)
        {
            GetById(id).Xml.Remove();
            SecurityXml.Save();
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPRoleDefinition> IEnumerable<SPRoleDefinition>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
