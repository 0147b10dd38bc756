/*
 * One page of the operation log: an item count, the entries shown and column definitions given as
 * ResultDetailStructure. ItemCount is stored as passed and is never derived from
 * PageItemInfos.Count, so it can hold a figure different from the number of entries on the page.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.OperationLogModule
{
	public class ResultDetailStructure
    {
        public string field;
        public string title;
        public string width;
        public string name;
    }

    public class PageInfo
    {
        public PageInfo(int itemCount, List<PageItemInfo> pageItemInfos, List<ResultDetailStructure> structures)
        {
            ItemCount = itemCount;
            PageItemInfos = pageItemInfos;
            Structures = structures;
        }

        public int ItemCount { get; private set; }
        public List<PageItemInfo> PageItemInfos { get; private set; }
        public List<ResultDetailStructure> Structures { get; private set; }
    }

}
