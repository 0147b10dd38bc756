/*
 * Column layout entry with field, title, name and width strings, carried by ViewPermisionDTO.
 */
namespace ElriFen.PermissionTracking.SystemInterface.GridLayoutModule
{
	public class GridLayout
    {
        public string field { get; set; }
        public string title { get; set; }
        public string name { get; set; }
        public string width { get; set; }
    }
}
