/*
 * Visible and its alias AllUserCanSeeAllViews are both 0, and Invisible is 1.
 */
namespace ElriFen.PermissionBoost
{
    public enum DefaultViewPermissionType
    {
        Visible,
        AllUserCanSeeAllViews = Visible,
        Invisible
    }
}
