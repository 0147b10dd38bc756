/*
 * Gates the whole item-field analysis on a feature flag: when the context reports the feature is
 * not activated it returns the empty permission result, otherwise the successor decides.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    internal class FeatureColumnPermissionHandler : ColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(ValidationContext validationContext)
        {
            if (validationContext.IsFeatureActivated == false)
            {
                return GetEmptyItemFieldsPermission<TResult>(validationContext);
            }
            return Successor.AnalyzeFields<TResult>(validationContext);
        }
    }
}
