// Stand-in for Microsoft.SharePoint.Administration.SPFeatureDefinition, which no registry serves: an installed feature, read from
// a feature.xml under the setup path's TEMPLATE\FEATURES\<Name>\ or from the farm's <FeatureDefinition> elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFeatureDefinition
    {
        internal SPFeatureDefinition(XElement xml, string displayName, string rootDirectory)
        {
            Xml = xml;
            DisplayName = displayName;
            RootDirectory = rootDirectory;
        }

        internal XElement Xml { get; }

        string Attr(string name)
        {
            foreach (XAttribute a in Xml.Attributes())
                if (string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase)) return a.Value;
            return null;
        }

        public Guid Id
        {
            get
            {
                Guid id;
                return Guid.TryParse(Attr("Id"), out id) ? id : Guid.Empty;
            }
        }

        /// <summary>The feature's folder name.</summary>
        public string DisplayName { get; }

        /// <summary>
        /// RootDirectory, ReceiverAssembly, ReceiverClass and Version are internal in this stub,
        /// while SharePoint's SPFeatureDefinition exposes all four as public properties.
        /// </summary>
        internal string RootDirectory { get; }

        public SPFeatureScope Scope
        {
            get
            {
                SPFeatureScope scope;
                return Enum.TryParse(Attr("Scope"), true, out scope) ? scope : SPFeatureScope.ScopeInvalid;
            }
        }

        internal string ReceiverAssembly { get { return Attr("ReceiverAssembly"); } }

        internal string ReceiverClass { get { return Attr("ReceiverClass"); } }

        internal Version Version
        {
            get
            {
                Version v;
                return Version.TryParse(Attr("Version"), out v) ? v : new Version(0, 0, 0, 0);
            }
        }

        public SPFeaturePropertyCollection Properties
        {
            get
            {
                var props = new SPFeaturePropertyCollection(null);
                foreach (XElement container in Xml.Elements())
                {
                    if (container.Name.LocalName != "Properties") continue;
                    foreach (XElement p in container.Elements())
                        if (p.Name.LocalName == "Property")
                            props.Add(new SPFeatureProperty((string)p.Attribute("Key"), (string)p.Attribute("Value")));
                }
                return props;
            }
        }

        public string GetTitle(CultureInfo culture) { return Utilities.SPUtility.GetLocalizedString(Attr("Title"), Attr("DefaultResourceFile"), culture == null ? 0 : (uint)culture.LCID) ?? DisplayName; }

        public string GetDescription(CultureInfo culture) { return Utilities.SPUtility.GetLocalizedString(Attr("Description"), Attr("DefaultResourceFile"), culture == null ? 0 : (uint)culture.LCID) ?? string.Empty; }

        /// <summary>The feature's image, relative to _layouts/images (its ImageUrl attribute, else SharePoint's generic
        /// feature icon).</summary>
        public string GetImageUrl(CultureInfo culture)
        {
            string image = Attr("ImageUrl");
            return string.IsNullOrEmpty(image) ? "GenericFeature.gif" : image;
        }

        /// <summary>The elements (Control, CustomAction, ...) of the feature's element manifests (ElementManifest Location,
        /// relative to the feature's folder).</summary>
        internal IEnumerable<XElement> ManifestElements()
        {
            if (RootDirectory == null) yield break;
            foreach (XElement manifests in Xml.Elements())
            {
                if (manifests.Name.LocalName != "ElementManifests") continue;
                foreach (XElement manifest in manifests.Elements())
                {
                    string location = (string)manifest.Attribute("Location");
                    if (manifest.Name.LocalName != "ElementManifest" || location == null) continue;
                    string file = Path.Combine(RootDirectory, location.Replace('\\', Path.DirectorySeparatorChar));
                    if (!File.Exists(file)) continue;
                    foreach (XElement element in XDocument.Load(file).Root.Elements())
                        yield return element;
                }
            }
        }

        internal SPFeatureReceiver CreateReceiver()
        {
            if (string.IsNullOrEmpty(ReceiverClass)) return null;
            return (SPFeatureReceiver)SPTypeLoader.Create(ReceiverAssembly, ReceiverClass);
        }
    }
}
