/*
 * Search request holding site, web, list and folder ids, an account name, StartIndex and EndIndex
 * bounds, an include-items flag, a permission type, a scope name, a search level and an
 * export-to-Excel flag.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
	public class SearchParameterInfo
    {
        public Guid SiteId { get; set; }
        public Guid WebId { get; set; }
        public Guid ListId { get; set; }
        public Guid FolderId { get; set; }
        public string AccountName { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public bool IsContainItems { get; set; }
        public PermissionType PermissionType { get; set; }
        public string ScopeName { get; set; }
        public SearchLevel SearchPermissionLevel { get; set; }
        public bool ExportToExcel { get; set; }
    }
}
