/*
 * Short-circuits the handler chain: when the column permission setting has no permission part or
 * every part is disabled, it returns the empty result from GetEmptyItemFieldsPermission; otherwise
 * it passes the ValidationContext on to its Successor.
 */
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;


namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    internal class SettingPartColumnPermissionHandler : ColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(ValidationContext validationContext)
        {
            if ( validationContext.ColumnPermissionSettingRepository.IsColumnPermissionSettingHasNoPermissionPart() ||  validationContext.ColumnPermissionSettingRepository.IsAllPermissionPartDisabled())
            {
                return (TResult)GetEmptyItemFieldsPermission(validationContext);
            }
            else
            {
                return this.Successor.AnalyzeFields<TResult>(validationContext);
            }

        }
    }
}
