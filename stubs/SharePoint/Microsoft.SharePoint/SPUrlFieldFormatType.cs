// Stand-in for Microsoft.SharePoint.SPUrlFieldFormatType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPUrlFieldFormatType { Hyperlink = 0, Image = 1 }
}
