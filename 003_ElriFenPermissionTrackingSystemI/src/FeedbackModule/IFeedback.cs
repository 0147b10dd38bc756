/*
 * Declares queries for operating-system and SharePoint-version text and an integer server count.
 */
namespace ElriFen.PermissionTracking.SystemInterface.FeedbackModule
{
    public interface IFeedback
    {
        string GetOperatingSystemInfo();
        string GetSharePointVersionInfo();
        int GetNumberOfServer();
    }
}
