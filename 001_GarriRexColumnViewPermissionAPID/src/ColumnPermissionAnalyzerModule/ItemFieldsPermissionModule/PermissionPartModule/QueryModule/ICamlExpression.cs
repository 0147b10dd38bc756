/*
 * An expression node that hands itself to an IExpressionVisitor through Accept, which is the entry
 * point of the visitor pattern.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    interface ICamlExpression
    {
        void Accept(IExpressionVisitor expressionVisitor);
    }
}
