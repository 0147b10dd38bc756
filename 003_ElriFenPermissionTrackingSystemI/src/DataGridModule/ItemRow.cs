namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	/// <summary>
	/// Grid row for a plain list item.
	/// </summary>
	public class ItemRow : DataGridRow
    {
        public string Title { get; set; }
        public int ItemId { get; set; }
        public bool HasUniquePermission { get; set; }
    }
}
