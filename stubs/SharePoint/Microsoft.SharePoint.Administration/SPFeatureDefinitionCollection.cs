// Stand-in for Microsoft.SharePoint.Administration.SPFeatureDefinitionCollection, which no registry serves: the
// features installed in the farm: every TEMPLATE\FEATURES\<Name>\feature.xml under the setup path, and the farm's
// <FeatureDefinitions> elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFeatureDefinitionCollection : SPBaseCollection, IEnumerable<SPFeatureDefinition>
    {
        readonly SPFarm farm;

        internal SPFeatureDefinitionCollection(SPFarm farm) { this.farm = farm; }

        List<SPFeatureDefinition> Items
        {
            get
            {
                var items = new List<SPFeatureDefinition>();
                // Every folder under TEMPLATE\FEATURES that holds a feature.xml counts as
                // installed here, unlike SharePoint, which lists a feature folder only once it has
                // been installed into the farm's configuration database.
                string root = SPUtility.GetGenericSetupPath("TEMPLATE\\FEATURES");
                if (Directory.Exists(root))
                {
                    foreach (string folder in Directory.GetDirectories(root))
                    {
                        string file = Path.Combine(folder, "feature.xml");
                        if (!File.Exists(file)) file = Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), "feature.xml", StringComparison.OrdinalIgnoreCase));
                        if (file == null) continue;
                        items.Add(new SPFeatureDefinition(XElement.Load(file), Path.GetFileName(folder), folder));
                    }
                }
                foreach (XElement e in SecurityXml.Children(farm.Xml, "FeatureDefinitions", "FeatureDefinition"))
                {
                    var definition = new SPFeatureDefinition(e, SecurityXml.Get(e, "Name", SecurityXml.Get(e, "Id")), null);
                    if (!items.Any(d => d.Id == definition.Id)) items.Add(definition);
                }
                return items;
            }
        }

        public override int Count { get { return Items.Count; } }

        /// <summary>The definition of that id, or null.</summary>
        public SPFeatureDefinition this[Guid featureId] { get { return Items.FirstOrDefault(d => d.Id == featureId); } }

        /// <summary>The definition of that folder name, or null.</summary>
        public SPFeatureDefinition this[string name]
        {
            get { return Items.FirstOrDefault(d => string.Equals(d.DisplayName, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPFeatureDefinition> IEnumerable<SPFeatureDefinition>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
