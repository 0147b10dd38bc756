namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	/// <summary>
	/// Grid row for a site or subsite.
	/// </summary>
	public class WebRow : DataGridRow
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public bool HasUniquePermission { get; set; }
    }
}
