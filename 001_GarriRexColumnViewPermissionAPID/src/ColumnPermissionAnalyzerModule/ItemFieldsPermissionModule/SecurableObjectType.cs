/*
 * The kinds of securable object a permission check can target; Unkonw is the default value, zero.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    enum SecurableObjectType
    {
        Unkonw,
        SPList,
        SPListItem
    }
}
