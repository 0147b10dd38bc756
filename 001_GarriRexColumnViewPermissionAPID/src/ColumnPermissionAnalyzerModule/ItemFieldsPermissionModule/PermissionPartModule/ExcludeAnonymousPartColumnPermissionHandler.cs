/*
 * Returns the base class's GetEmptyItemFieldsPermission result, cast to TResult, when the request
 * has no user and the part's exclude section has anonymous checked. Otherwise it passes the
 * context unchanged to the next handler in the chain through Successor.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class ExcludeAnonymousPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User == null
                && partValidationContext.PermissionPart.ExcludeUserSection.IsAnonymousChecked)
            {
                return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
            }

            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
