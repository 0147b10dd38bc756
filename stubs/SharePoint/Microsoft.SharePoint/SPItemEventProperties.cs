// Stand-in for Microsoft.SharePoint.SPItemEventProperties, which no registry serves: what an item event receiver
// is given. AfterProperties changed in an "-ing" event are written back to the item.

namespace Microsoft.SharePoint
{
    public partial class SPItemEventProperties
    {
        readonly SPListItem item;

        internal SPItemEventProperties(SPListItem item, SPEventReceiverType eventType)
        {
            this.item = item;
            EventType = eventType;
            AfterProperties = new SPItemEventDataCollection();
            Status = SPEventReceiverStatus.Continue;
        }

        internal SPEventReceiverType EventType { get; }

        /// <summary>The item; null in ItemAdding (not added yet) and ItemDeleted (gone); in ItemUpdating the item as
        /// stored, before the change (the new values are in AfterProperties).</summary>
        public SPListItem ListItem
        {
            get
            {
                if (EventType == SPEventReceiverType.ItemAdding || EventType == SPEventReceiverType.ItemDeleted)
                    return null;
                return EventType == SPEventReceiverType.ItemUpdating ? new SPListItem(item.ParentList, item.Element) : item;
            }
        }

        public string ListTitle { get { return item.ParentList.Title; } }

        internal SPWeb Web { get { return item.ParentList.ParentWeb; } }

        public string UserLoginName { get { return Web.Site.SecurityLogin; } }

        public SPItemEventDataCollection AfterProperties { get; }

        internal SPEventReceiverStatus Status { get; set; }

        internal string ErrorMessage { get; set; }

        /// <summary>Setting it cancels the change, like Status = CancelNoError.</summary>
        public bool Cancel
        {
            get { return Status != SPEventReceiverStatus.Continue; }
            set { Status = value ? SPEventReceiverStatus.CancelNoError : SPEventReceiverStatus.Continue; }
        }

        /// <summary>The item's web opened anew for the receiver (the caller disposes it).</summary>
        public SPWeb OpenWeb() { return new SPSite(Web.Site.ID).OpenWeb(Web.ID); }
    }
}
