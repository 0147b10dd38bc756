/*
 * Grid row for a list item or file that adds a title, item id, unique-permission flag and type
 * text.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	public class AdvancedItemRow : DataGridRow
    {
        public string Title { get; set; }
        public int ItemId { get; set; }
        public bool HasUniquePermission { get; set; }
        public string Type { get; set; }
    }
}
