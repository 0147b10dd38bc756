// Stand-in for Microsoft.SharePoint.WebControls.PickerEntity, which no registry serves:
// one entry of a picker: its key (account or group name), display text and data.
using System.Collections;
using Microsoft.SharePoint.Administration.Claims;

namespace Microsoft.SharePoint.WebControls
{
    public partial class PickerEntity
    {
        private Hashtable entityData = new Hashtable();

        public string Key { get; set; }
        public string DisplayText { get; set; }
        public string Description { get; set; }
        public bool IsResolved { get; set; }
        public string EntityType { get; set; }
        public string ProviderName { get; set; }
        public string ProviderDisplayName { get; set; }
        public SPClaim Claim { get; set; }

        public Hashtable EntityData
        {
            get { return entityData; }
            set { entityData = value ?? new Hashtable(); }
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
