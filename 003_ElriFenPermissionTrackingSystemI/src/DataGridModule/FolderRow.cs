/*
 * Grid row for a folder that adds its title, type text, unique-permission flag and item id.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	public class FolderRow : DataGridRow
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public bool HasUniquePermission { get; set; }
        public int ItemId { get; set; }
    }
}
