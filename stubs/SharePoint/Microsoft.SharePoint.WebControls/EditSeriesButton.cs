// Stand-in for Microsoft.SharePoint.WebControls.EditSeriesButton, which no registry serves:
// the item form's "Edit Series" of a recurring event (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class EditSeriesButton : FormButton
    {
        public EditSeriesButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
