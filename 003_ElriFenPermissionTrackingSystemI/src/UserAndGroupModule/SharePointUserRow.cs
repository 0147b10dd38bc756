/*
 * Grid row for a SharePoint user that adds name, login name, department, email and title strings
 * to the base row fields.
 */
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
	public class SharePointUserRow : DataGridRow
    {
        public string Name { get; set; }
        public string LoginName { get; set; }
        public string Department { get; set; }
        public string Email { get; set; }
        public string Title { get; set; }
    }
}
