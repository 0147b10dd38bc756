// Stand-in for Microsoft.SharePoint.SPDateTimeFieldFormatType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPDateTimeFieldFormatType { DateOnly = 0, DateTime = 1 }
}
