// Stand-in for Microsoft.SharePoint.SPEventReceiverType, which no registry serves: the item events that
// receivers are registered for.
namespace Microsoft.SharePoint
{
    public enum SPEventReceiverType
    {
        InvalidReceiver = -1,
        ItemAdding = 1,
        ItemUpdating = 2,
        ItemDeleting = 3,
        ItemAttachmentAdding = 7,
        ItemAttachmentDeleting = 8,
        ItemAdded = 10001,
        ItemUpdated = 10002,
        ItemDeleted = 10003,
        ItemCheckedIn = 10004,
    }

    internal enum SPEventReceiverStatus { Continue = 0, CancelNoError = 1 }
}
