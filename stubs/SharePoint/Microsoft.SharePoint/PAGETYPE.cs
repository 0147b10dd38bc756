// Stand-in for Microsoft.SharePoint.PAGETYPE, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum PAGETYPE { PAGE_DISPLAYFORM = 4, PAGE_EDITFORM = 6, PAGE_NEWFORM = 8 }
}
