/*
 * Abstract base for two-child nodes of the CAML expression tree; subclasses implement Accept, and
 * the visitor reads LeftExpression and RightExpression.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    /// <summary>
    /// 二叉表达式
    /// </summary>
    internal abstract class NonterminalExpression : ICamlExpression
    {
        #region ICamlExpression Members

        public abstract void Accept(IExpressionVisitor expressionVisitor);

        #endregion

        public ICamlExpression LeftExpression { get; set; }

        public ICamlExpression RightExpression { get; set; }
    }
}
