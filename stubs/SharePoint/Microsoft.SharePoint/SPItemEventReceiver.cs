// Stand-in for Microsoft.SharePoint.SPItemEventReceiver, which no registry serves: the base of item event receivers.
namespace Microsoft.SharePoint
{
    public partial class SPItemEventReceiver : SPEventReceiverBase
    {
        /// <summary>
        /// Only these nine events can be overridden against this stub; SharePoint's class also
        /// declares others, such as ItemCheckingIn, ItemCheckedOut and ItemFileMoved.
        /// </summary>
        public virtual void ItemAdding(SPItemEventProperties properties) { }
        public virtual void ItemAdded(SPItemEventProperties properties) { }
        public virtual void ItemUpdating(SPItemEventProperties properties) { }
        public virtual void ItemUpdated(SPItemEventProperties properties) { }
        public virtual void ItemDeleting(SPItemEventProperties properties) { }
        public virtual void ItemDeleted(SPItemEventProperties properties) { }
        public virtual void ItemAttachmentAdding(SPItemEventProperties properties) { }
        public virtual void ItemAttachmentDeleting(SPItemEventProperties properties) { }
        public virtual void ItemCheckedIn(SPItemEventProperties properties) { }
    }
}
