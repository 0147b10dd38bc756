// Stand-in for Microsoft.SharePoint.SPFeatureReceiverProperties, which no registry serves: what a feature receiver
// is given.
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFeatureReceiverProperties
    {
        internal SPFeatureReceiverProperties(SPFeature feature)
        {
            Feature = feature;
        }

        public SPFeature Feature { get; }
    }
}
