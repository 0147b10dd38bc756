/*
 * Chooses between default and custom color settings, stored as 0 and 1.
 */
namespace ElriFen.Calendar.Model
{
    public enum ColorSettingType
    {

        Default = 0,
        Custom = 1
    }
}
