// Stand-in for Microsoft.SharePoint.WebControls.PickerItem, which no registry serves: one choice of a GroupedItemPicker.
namespace Microsoft.SharePoint.WebControls
{
    public partial class PickerItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public int Order { get; set; }
    }
}
