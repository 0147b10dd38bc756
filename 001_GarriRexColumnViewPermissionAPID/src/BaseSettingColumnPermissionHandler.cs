/*
 * Acts as a gate in the handler chain: when the list's column permission setting is disabled, it
 * returns the empty result for the securable object type; otherwise it hands the context to its
 * successor.
 */
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.
    ItemFieldsPermissionModule
{
    internal class BaseSettingColumnPermissionHandler : ColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(
            ValidationContext validationContext)
        {
            if (!validationContext.ColumnPermissionSettingRepository.
                IsColumnPermissionSettingEnabled())
            {
                return (TResult)GetEmptyItemFieldsPermission(validationContext);
            }
            return Successor.AnalyzeFields<TResult>(validationContext);
        }
    }
}
