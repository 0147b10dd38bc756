/*
 * Base grid row carrying the row id and, all as strings, the URL zone, the site, web and list ids,
 * and the item type.
 */
namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
	public class DataGridRow
    {
        public string Id { get; set; }
        public string UrlZone { get; set; }
        public string ListId { get; set; }
        public string WebId { get; set; }
        public string SiteId { get; set; }
        public string ItemType { get; set; }
    }
}
