// Stand-in for Microsoft.SharePoint.WebControls.ItemPicker, which no registry serves:
// the entity editor with a picker dialog that lookup columns use to pick list items.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ItemPicker : EntityEditorWithPicker
    {
    }
}
