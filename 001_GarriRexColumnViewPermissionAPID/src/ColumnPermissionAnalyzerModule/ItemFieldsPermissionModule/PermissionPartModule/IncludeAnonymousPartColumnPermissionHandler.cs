/*
 * Grants the part's column permissions to anonymous callers. When the user is null and the include
 * section has anonymous checked, it returns GetItemFieldsPermission; otherwise it forwards the
 * context unchanged.
 */
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class IncludeAnonymousPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User == null 
                && partValidationContext.PermissionPart.IncludeUserSection.IsAnonymousChecked)
            {
                return (TResult)GetItemFieldsPermission(partValidationContext);
            }
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
