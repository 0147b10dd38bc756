// Stand-in for Microsoft.SharePoint.SPBaseType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPBaseType { GenericList = 0, DocumentLibrary = 1, Survey = 4, Issue = 5 }
}
