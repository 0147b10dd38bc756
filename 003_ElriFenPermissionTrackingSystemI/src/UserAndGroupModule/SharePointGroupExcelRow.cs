/*
 * Export row for a SharePoint group that repeats the SharePointGroupRow fields and adds a group
 * tree id and the full member list. It derives from DataGridRow directly, not from
 * SharePointGroupRow, so the two are not interchangeable.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule
{
	public class SharePointGroupExcelRow : DataGridRow
    {
        public string Name { get; set; }
        public string Owner { get; set; }
        public string FullOwner { get; set; }
        public string Description { get; set; }
        public int Members { get; set; }
        public string FormatMembers { get; set; }
        public string GroupTreeId { get; set; }
        public List<string> AllMembers { get; set; }
    }
}
