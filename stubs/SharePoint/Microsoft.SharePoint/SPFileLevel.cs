// Stand-in for Microsoft.SharePoint.SPFileLevel, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPFileLevel { Published = 1, Draft = 2, Checkout = 255 }
}
