// Stand-in for Microsoft.SharePoint.SPNumberFormatTypes, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPNumberFormatTypes { Automatic = -1, NoDecimal = 0, OneDecimal = 1, TwoDecimals = 2, ThreeDecimals = 3, FourDecimals = 4, FiveDecimals = 5 }
}
