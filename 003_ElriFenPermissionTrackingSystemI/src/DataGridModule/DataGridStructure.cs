/*
 * Grid column entry holding name, bound field and width strings.
 */
namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	public class DataGridStructure
    {
        public string name { get; set; }
        public string field { get; set; }
        public string width { get; set; }
    }
}
