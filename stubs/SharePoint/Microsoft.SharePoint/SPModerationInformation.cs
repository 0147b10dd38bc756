// Stand-in for Microsoft.SharePoint.SPModerationInformation, which no registry serves: an item's approval status
// and comment (columns _ModerationStatus and _ModerationComments), stored by the item's Update().
using System.Globalization;

namespace Microsoft.SharePoint
{
    public partial class SPModerationInformation
    {
        private readonly SPListItem item;

        internal SPModerationInformation(SPListItem item)
        {
            this.item = item;
        }

        public SPModerationStatusType Status
        {
            get
            {
                int status;
                return int.TryParse(item.RawValue("_ModerationStatus"), out status) ? (SPModerationStatusType)status : SPModerationStatusType.Approved;
            }
            set { item.Changes["_ModerationStatus"] = ((int)value).ToString(CultureInfo.InvariantCulture); }
        }

        public string Comment
        {
            get { return item.RawValue("_ModerationComments") ?? string.Empty; }
            set { item.Changes["_ModerationComments"] = value; }
        }
    }
}
