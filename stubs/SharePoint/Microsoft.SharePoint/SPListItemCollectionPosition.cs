// Stand-in for Microsoft.SharePoint.SPListItemCollectionPosition, which no registry serves: where the next page of a
// query starts ("Paged=TRUE&p_ID=n": after the item with that ID in the query's order).
namespace Microsoft.SharePoint
{
    public partial class SPListItemCollectionPosition
    {
        public SPListItemCollectionPosition(string pagingInfo)
        {
            PagingInfo = pagingInfo ?? string.Empty;
        }

        public string PagingInfo { get; private set; }

        /// <summary>The ID of the last item of the previous page (0 for the first page).</summary>
        internal int LastId
        {
            get
            {
                foreach (string part in PagingInfo.Split('&'))
                    if (part.StartsWith("p_ID="))
                    {
                        int id;
                        if (int.TryParse(part.Substring(5), out id))
                            return id;
                    }
                return 0;
            }
        }
    }
}
