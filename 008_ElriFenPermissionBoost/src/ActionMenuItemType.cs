/*
 * Enumerates the action menu itself and six individual entries on it as distinct values.
 */
namespace ElriFen.PermissionBoost
{
    public enum ActionMenuItemType
    {
        ActionMenu,
        EditInDataSheetMenuItem,
        OpenWithAccessMenuItem,
        OpenWithExplorerMenuItem,
        ViewRssFeedMenuItem,
        AlertMeMenuItem,
        ExportToSpreadsheet
    }
}
