/*
 * Defines the field permission kinds and the user groups that can be exempted; XmlEnum sets the
 * names used when these are XML-serialized.
 */
using System.Xml.Serialization;
namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    public enum FieldPermissionType
    {
        [XmlEnum("Invisible")]
        Hidden,
        [XmlEnum("Read")]
        ReadOnly,
    }

    public enum ExemptUserType
    {
        None,
        SiteAdministrator,
        ManagePermissionsUsers
    }
}
