/*
 * An Or node whose Accept selects the visitor's Or overload, which renders both children inside an
 * Or element.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    internal class OrCamlExpression : NonterminalExpression
    {
        public override void Accept(IExpressionVisitor expressionVisitor)
        {
            expressionVisitor.Visit(this);
        }
    }
}
