// Stand-in for Microsoft.SharePoint.SPFileSystemObjectType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPFileSystemObjectType { File = 0, Folder = 1 }
}
