/*
 * Flat search result row with ids as strings, plus ItemIntId as an int next to the string ItemId.
 * It also holds the title, account, inheritance text and flag, level, path, item type and
 * permissions text.
 */
namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
	public class SearchAccountPermissionItem
    {
        public string SiteId { get; set; }
        public string WebId { get; set; }
        public string ListId { get; set; }
        public string ItemId { get; set; }
        public int ItemIntId { get; set; }
        public string Title { get; set; }
        public string AccountName { get; set; }
        public string Inheritance { get; set; }
        public bool IsInheritance { get; set; }
        public string Level { get; set; }
        public string Path { get; set; }
        public string ItemType { get; set; }
        public string Permissions { get; set; }
    }
}
