/*
 * Two choices, exclude or include, with ExcludePeopleSetting as the default value 0.
 */
namespace ElriFen.PermissionBoost
{
    public enum PeopleSelectionType
    {
        ExcludePeopleSetting,
        IncludePeopleSetting
    }
}
