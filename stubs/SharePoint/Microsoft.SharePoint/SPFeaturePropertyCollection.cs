// Stand-in for Microsoft.SharePoint.SPFeaturePropertyCollection, which no registry serves: the properties of a
// feature (written back to its element by Update) or of a feature definition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFeaturePropertyCollection : SPBaseCollection, IEnumerable<SPFeatureProperty>
    {
        readonly List<SPFeatureProperty> items = new List<SPFeatureProperty>();
        readonly XElement owner;

        internal SPFeaturePropertyCollection(XElement owner)
        {
            this.owner = owner;
            if (owner != null)
                foreach (XElement p in SecurityXml.Children(owner, "Properties", "Property"))
                    items.Add(new SPFeatureProperty(SecurityXml.Get(p, "Key"), SecurityXml.Get(p, "Value")));
        }

        public override int Count { get { return items.Count; } }

        /// <summary>The property of that name, or null.</summary>
        public SPFeatureProperty this[string name]
        {
            get { return items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        internal void Add(SPFeatureProperty property)
        {
            items.RemoveAll(p => string.Equals(p.Name, property.Name, StringComparison.OrdinalIgnoreCase));
            items.Add(property);
        }

        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator<SPFeatureProperty> IEnumerable<SPFeatureProperty>.GetEnumerator() { return items.GetEnumerator(); }
    }
}
