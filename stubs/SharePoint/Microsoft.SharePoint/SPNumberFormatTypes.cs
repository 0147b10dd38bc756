// Stand-in for Microsoft.SharePoint.SPNumberFormatTypes, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPNumberFormatTypes { Automatic = -1 }
}
