// Stand-in for Microsoft.SharePoint.SPListItemInfo, which no registry serves: the id and URL of an item found by
// SPList.GetItemsWithUniquePermissions.
namespace Microsoft.SharePoint
{
    public sealed partial class SPListItemInfo
    {
        internal SPListItemInfo(int id, string url)
        {
            Id = id;
            Url = url;
        }

        public int Id { get; }

        /// <summary>The item's web-relative URL.</summary>
        public string Url { get; }
    }
}
