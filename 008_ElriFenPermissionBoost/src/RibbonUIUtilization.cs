/*
 * Enums for the ribbon UI version and the ribbon icon size.
 */
namespace ElriFen.PermissionBoost
{
    public enum UIVersion
    {
        V2007,
        V2010
    }

    public enum IconSize
    {
        Large,
        Medium
    }
}
