// Stand-in for Microsoft.SharePoint.WebControls.GroupedItemPicker (the overload 008's FormPermissionControl calls):
// marks an item as chosen by its id and text.
namespace Microsoft.SharePoint.WebControls
{
    public partial class GroupedItemPicker
    {
        public void AddSelectedItem(string id, string text)
        {
            AddSelectedItem(id, text, string.Empty, string.Empty);
        }
    }
}
