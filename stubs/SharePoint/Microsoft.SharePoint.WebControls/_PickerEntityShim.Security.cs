// Stand-in for Microsoft.SharePoint.WebControls.PickerEntity: TEMPORARY declaration of the members of sp-ui's
// PickerEntity that the claim providers set, until sp-ui's class lands in main. Delete this file when it does.
using Microsoft.SharePoint.Administration.Claims;

namespace Microsoft.SharePoint.WebControls
{
    public partial class PickerEntity
    {
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public bool IsResolved { get; set; }
        public string EntityType { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDisplayName { get; set; }
        public SPClaim Claim { get; set; }
    }
}
