// Stand-in for Microsoft.SharePoint.SPFeature, which no registry serves: a feature activated on a farm, web
// application, site or web (<Feature ID> element under the object's <Features>).
using System;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFeature
    {
        internal SPFeature(XElement xml, object parent)
        {
            Xml = xml;
            Parent = parent;
        }

        internal XElement Xml { get; }

        /// <summary>The SPWeb, SPSite, SPWebApplication or SPFarm the feature is activated on.</summary>
        public object Parent { get; }

        public Guid DefinitionId { get { return SecurityXml.GetGuid(Xml, "Id"); } }

        public SPFeatureDefinition Definition { get { return SPFarm.Local.FeatureDefinitions[DefinitionId]; } }

        public SPFeaturePropertyCollection Properties { get { return new SPFeaturePropertyCollection(Xml); } }
    }
}
