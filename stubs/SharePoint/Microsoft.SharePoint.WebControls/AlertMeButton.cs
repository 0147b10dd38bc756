// Stand-in for Microsoft.SharePoint.WebControls.AlertMeButton, which no registry serves:
// the item form's "Alert Me" (needs CreateAlerts) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class AlertMeButton : FormButton
    {
        public AlertMeButton() { Permissions = SPBasePermissions.CreateAlerts; }
    }
}
