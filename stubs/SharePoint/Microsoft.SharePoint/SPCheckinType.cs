// Stand-in for Microsoft.SharePoint.SPCheckinType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPCheckinType { MinorCheckIn = 0, MajorCheckIn = 1, OverwriteCheckIn = 2 }
}
