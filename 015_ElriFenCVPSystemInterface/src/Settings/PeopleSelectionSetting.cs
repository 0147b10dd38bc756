using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;

namespace ElriFen.PermissionBoost.Settings
{
    /// <summary>
    /// The people a part covers. It is the engine's IncludeUserSection under the settings' name: the same XML
    /// (Peoples, UserFieldRecipientSetting, AllowAnonymous, ExternalListUserFields, SelectAllPeople) as
    /// 008's older PeopleSelectionSetting.
    /// </summary>
    public class PeopleSelectionSetting : IncludeUserSection
    {
    }
}
