/*
 * A visitor over OrCamlExpression and PeopleGroupExpression nodes that exposes the query text it
 * builds as a StringBuilder.
 */
using System.Text;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    interface IExpressionVisitor
    {
        StringBuilder QueryString { get; }
        void Visit(OrCamlExpression orCamlExpression);
        void Visit(PeopleGroupExpression peopleGroupExpression);
    }
}
