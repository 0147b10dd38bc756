using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;

namespace ElriFen.PermissionBoost.Settings
{
    /// <summary>
    /// One grant of a column permission part. It is the engine's ColumnPermissionSection under the settings'
    /// name: the engine stores each grant as a ColumnPermissionGrantPart element (condition and form permissions).
    /// </summary>
    public class ColumnPermissionGrantPart : ColumnPermissionSection
    {
    }
}
