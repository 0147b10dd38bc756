/*
 * Grid row for a SharePoint group with a name, Owner and FullOwner strings, a description, an
 * integer Members value and formatted member text.
 */
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
	public class SharePointGroupRow : DataGridRow
    {
        public string Name { get; set; }
        public string Owner { get; set; }
        public string FullOwner { get; set; }
        public string Description { get; set; }
        public int Members { get; set; }
        public string FormatMembers { get; set; }
    }
}
