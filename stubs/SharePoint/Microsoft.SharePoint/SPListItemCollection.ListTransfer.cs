// Stand-in for Microsoft.SharePoint.SPListItemCollection (List Transfer's calls): a new item or folder in a folder.
namespace Microsoft.SharePoint
{
    public partial class SPListItemCollection
    {
        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType)
        {
            return List.AddItem(folderUrl, underlyingObjectType);
        }
    }
}
