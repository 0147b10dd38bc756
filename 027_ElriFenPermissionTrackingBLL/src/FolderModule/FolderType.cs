/*
 * Kinds of folder; values start at 1, so 0 matches neither.
 */
namespace ElriFen.PermissionTracking.BLL.FolderModule
{
    public enum FolderType
    {
        Folder = 1,
        DocumentSet = 2
    }
}
