/*
 * Enumerations that classify how a field is displayed and the scope a setting comes from.
 */
namespace ElriFen.ListManagement.BatchEdit
{
    public enum FieldDisplayType
    {
    	Normal,
        User,
        SingleLookup,
        MultipleLookup,
		RichText
    }

    public enum SettingType
    {
        Unknown,
        ListSetting,
        SiteSetting,
        SiteCollectionSetting
    }


}
