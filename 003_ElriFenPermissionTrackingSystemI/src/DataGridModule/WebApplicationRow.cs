namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	/// <summary>
	/// Grid row for a web application, with its port.
	/// </summary>
	public class WebApplicationRow : DataGridRow
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public int Port { get; set; }
    }
}
