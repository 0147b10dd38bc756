/*
 * Grid row for a domain user that adds display and login names.
 */
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
	public class DomainUserRow : DataGridRow
    {
        public string DisplayName { get; set; }
        public string LoginName { get; set; }
    }
}
