namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	/// <summary>
	/// Grid row for a list; Items is the item count.
	/// </summary>
	public class ListRow : DataGridRow
    {
        public string Title { get; set; }
        public int Items { get; set; }
        public string Description { get; set; }
        public bool HasUniquePermission { get; set; }
    }
}
