// Stand-in for Microsoft.SharePoint.SPFeatureReceiver, which no registry serves: the base of feature receivers.
namespace Microsoft.SharePoint
{
    public abstract partial class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties) { }

        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties) { }
    }
}
