// Stand-in for Microsoft.SharePoint.SPFeatureCollection, which no registry serves: the features activated on an
// object; Add runs the feature receiver's FeatureActivated, Remove its FeatureDeactivating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFeatureCollection : SPBaseCollection, IEnumerable<SPFeature>
    {
        readonly XElement owner;
        readonly object parent;

        internal SPFeatureCollection(XElement owner, object parent)
        {
            this.owner = owner;
            this.parent = parent;
        }

        IEnumerable<XElement> Elements { get { return SecurityXml.Children(owner, "Features", "Feature"); } }

        List<SPFeature> Items { get { return Elements.Select(e => new SPFeature(e, parent)).ToList(); } }

        public override int Count { get { return Elements.Count(); } }

        /// <summary>The activated feature of that definition, or null.</summary>
        public SPFeature this[Guid featureId]
        {
            get
            {
                XElement e = Elements.FirstOrDefault(x => SecurityXml.GetGuid(x, "Id") == featureId);
                return e == null ? null : new SPFeature(e, parent);
            }
        }

        public SPFeature this[int index] { get { return Items[index]; } }

        public SPFeature Add(Guid featureId) { return Add(featureId, false); }

        /// <summary>
        /// Only a record of the feature is written and its receiver's FeatureActivated run; unlike
        /// SharePoint, this stub checks neither the definition's scope against the parent nor its
        /// activation dependencies, and provisions none of the definition's element manifests.
        /// </summary>
        public SPFeature Add(Guid featureId, bool force)
        {
            SPFeatureDefinition definition = SPFarm.Local.FeatureDefinitions[featureId];
            if (definition == null) throw new SPException(string.Format("Feature '{0}' is not installed in this farm.", featureId));
            SPFeature feature = this[featureId];
            if (feature != null && !force) throw new SPException(string.Format("Feature '{0}' is already activated.", featureId));
            if (feature == null)
            {
                var e = new XElement("Feature", new XAttribute("Id", featureId), new XAttribute("Version", definition.Version));
                SecurityXml.Set(e, "TimeActivated", DateTime.UtcNow);
                List<SPFeatureProperty> props = definition.Properties.Cast<SPFeatureProperty>().ToList();
                if (props.Count > 0)
                    e.Add(new XElement("Properties", props.Select(p => new XElement("Property", new XAttribute("Key", p.Name ?? string.Empty), new XAttribute("Value", p.Value ?? string.Empty)))));
                SecurityXml.Child(owner, "Features").Add(e);
                feature = new SPFeature(e, parent);
            }
            SPFeatureReceiver receiver = definition.CreateReceiver();
            if (receiver != null) receiver.FeatureActivated(new SPFeatureReceiverProperties(feature));
            SecurityXml.Save();
            return feature;
        }

        public void Remove(Guid featureId) { Remove(featureId, false); }

        public void Remove(Guid featureId, bool force)
        {
            SPFeature feature = this[featureId];
            if (feature == null)
            {
                if (force) return;
                throw new SPException(string.Format("Feature '{0}' is not activated.", featureId));
            }
            SPFeatureDefinition definition = SPFarm.Local.FeatureDefinitions[featureId];
            if (definition != null)
            {
                SPFeatureReceiver receiver = definition.CreateReceiver();
                if (receiver != null) receiver.FeatureDeactivating(new SPFeatureReceiverProperties(feature));
            }
            feature.Xml.Remove();
            SecurityXml.Save();
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPFeature> IEnumerable<SPFeature>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
