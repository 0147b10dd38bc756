/*
 * Three access levels, numbered 0 to 2 from Invisible through ReadAndWrite.
 */
namespace ElriFen.PermissionBoost
{
    public enum PermissionLevel
    {
        Invisible,
        Read,
        ReadAndWrite
    }
}
