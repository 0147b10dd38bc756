// Stand-in for Microsoft.SharePoint.ApplicationPages.LookupRelationshipsEditor (part of the lookups' area): the save
// that a lookup column's editor reaches by reflection on the loaded control, whose type is the .ascx's class derived
// from this one (a private method of the base is not found there).
namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class LookupRelationshipsEditor
    {
        internal void OnSaveChange(SPField field)
        {
            OnSaveChange((SPFieldLookup)field);
        }
    }
}
