using System;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint.Feature
{
    /// <summary>
    /// A product's feature as installed on the farm: whether its definition is there, and the product
    /// version that the definition's "Version" property holds.
    /// </summary>
    public class FeatureUtil
    {
        private readonly Guid featureId;

        public FeatureUtil(Guid featureId)
        {
            this.featureId = featureId;
        }

        public bool DoesFeatureExist()
        {
            return Definition != null;
        }

        /// <summary>
        /// Null when the feature is not installed or its definition has no version.
        /// </summary>
        public Version GetFeatureVersion()
        {
            SPFeatureDefinition definition = Definition;
            if (definition == null || definition.Properties["Version"] == null)
            {
                return null;
            }
            return new Version(definition.Properties["Version"].Value);
        }

        private SPFeatureDefinition Definition
        {
            get { return SPFarm.Local.FeatureDefinitions[featureId]; }
        }
    }
}
