/*
 * One page of flat search results with a HasNextPage flag instead of a total count, plus grid
 * column definitions. The constructor fixes the rows, the flag and the columns, and only
 * Description may be set afterwards.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
	public class SearchPageInfo
    {
        public SearchPageInfo(IList<SearchAccountPermissionItem> searchAccountPermissionItems,
            bool hasNextPage, IList<DataGridModule.DataGridStructure> structures)
        {
            SearchAccountPermissionItems = searchAccountPermissionItems;
            HasNextPage = hasNextPage;
            Structures = structures;
        }

        public bool HasNextPage { get; private set; }
        public IList<SearchAccountPermissionItem> SearchAccountPermissionItems { get; private set; }
        public IList<DataGridModule.DataGridStructure> Structures { get; private set; }

        public string Description { get; set; }
    }
}
