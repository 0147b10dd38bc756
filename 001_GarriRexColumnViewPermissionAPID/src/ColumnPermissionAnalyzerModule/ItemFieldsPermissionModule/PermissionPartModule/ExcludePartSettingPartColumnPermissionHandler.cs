/*
 * A link in a chain of part handlers: a disabled permission part ends the chain with an empty
 * result, and any other part goes on to Successor.
 */
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    /// <summary>
    /// A disabled permission part grants nothing; enabled parts are passed on.
    /// </summary>
    internal class ExcludePartSettingPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (!partValidationContext.PermissionPart.IsEnabled)
            {
                // The cast throws if TResult is not the type the empty result has.
                return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
            }
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
