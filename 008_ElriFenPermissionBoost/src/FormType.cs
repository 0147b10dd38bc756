/*
 * Each form kind has its own bit (1, 2, 4), so an OR of kinds stays unambiguous.
 */
namespace ElriFen.PermissionBoost
{
    public enum FormType
    {
        None = 0,
        DisplayForm = 1,
        EditForm = 2,
        NewForm = 4
    }
}
