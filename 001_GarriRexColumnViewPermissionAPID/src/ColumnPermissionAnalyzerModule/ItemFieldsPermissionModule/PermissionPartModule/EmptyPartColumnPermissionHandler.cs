using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    /// <summary>
    /// End of the chain: always returns the empty result and never forwards to Successor.
    /// </summary>
    internal class EmptyPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
        }
    }
}
