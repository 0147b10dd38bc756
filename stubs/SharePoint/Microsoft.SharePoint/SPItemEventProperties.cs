// Stand-in for Microsoft.SharePoint.SPItemEventProperties, which no registry serves: what an item event receiver
// is given. AfterProperties changed in an "-ing" event are written back to the item.
using System;

namespace Microsoft.SharePoint
{
    public partial class SPItemEventProperties : IDisposable
    {
        readonly SPListItem item;

        internal SPItemEventProperties(SPListItem item, SPEventReceiverType eventType, string receiverData)
        {
            this.item = item;
            EventType = eventType;
            ReceiverData = receiverData;
            AfterProperties = new SPItemEventDataCollection();
            BeforeProperties = new SPItemEventDataCollection();
            Status = SPEventReceiverStatus.Continue;
        }

        public SPEventReceiverType EventType { get; }

        public string ReceiverData { get; internal set; }

        /// <summary>The item; null in ItemAdding (not added yet) and ItemDeleted (gone).</summary>
        public SPListItem ListItem
        {
            get { return EventType == SPEventReceiverType.ItemAdding || EventType == SPEventReceiverType.ItemDeleted ? null : item; }
        }

        public int ListItemId { get { return item.ID; } }

        public SPList List { get { return item.ParentList; } }

        public Guid ListId { get { return item.ParentList.ID; } }

        public string ListTitle { get { return item.ParentList.Title; } }

        public SPWeb Web { get { return item.ParentList.ParentWeb; } }

        public Guid SiteId { get { return Web.Site.ID; } }

        public string WebUrl { get { return Web.Url; } }

        public string UserLoginName { get { return Web.Site.SecurityLogin; } }

        public string UserDisplayName { get { return Web.CurrentUser.Name; } }

        public int CurrentUserId { get { return Web.CurrentUser.ID; } }

        public SPItemEventDataCollection AfterProperties { get; }

        public SPItemEventDataCollection BeforeProperties { get; }

        public SPEventReceiverStatus Status { get; set; }

        public string ErrorMessage { get; set; }

        public string RedirectUrl { get; set; }

        /// <summary>Setting it cancels the change, like Status = CancelNoError.</summary>
        public bool Cancel
        {
            get { return Status != SPEventReceiverStatus.Continue; }
            set { Status = value ? SPEventReceiverStatus.CancelNoError : SPEventReceiverStatus.Continue; }
        }

        /// <summary>The item's web opened anew for the receiver (the caller disposes it).</summary>
        public SPWeb OpenWeb() { return new SPSite(Web.Site.ID).OpenWeb(Web.ID); }

        public SPSite OpenSite() { return new SPSite(Web.Site.ID); }

        public void Dispose() { }
    }
}
