// Stand-in for Microsoft.SharePoint.PAGETYPE, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum PAGETYPE { PAGE_INVALID = -1, PAGE_DEFAULTVIEW = 0, PAGE_NORMALVIEW = 1, PAGE_DIALOGVIEW = 2, PAGE_VIEW = 3, PAGE_DISPLAYFORM = 4, PAGE_EDITFORM = 6, PAGE_NEWFORM = 8 }
}
