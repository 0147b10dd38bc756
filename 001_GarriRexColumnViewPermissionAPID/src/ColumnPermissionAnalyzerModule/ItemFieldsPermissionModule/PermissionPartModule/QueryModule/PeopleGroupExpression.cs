/*
 * A leaf of the CAML expression tree holding a field internal name and a principal display name,
 * both set once in the constructor. The visitor turns it into a single equality test on a User
 * value.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    /// <summary>
    /// 用户组终端表达式
    /// </summary>
    internal class PeopleGroupExpression : ICamlExpression
    {
        /// <summary>
        /// 字段的内部名称
        /// </summary>
        public string FieldInternalName { get; private set; }

        /// <summary>
        /// 用户组名称
        /// </summary>
        public string PrincipalDisplayName { get; private set; }

        /// <summary>
        /// 用户组终端表达式
        /// </summary>
        public PeopleGroupExpression(string fieldInternalName, string principalDisplayName)
        {
            this.FieldInternalName = fieldInternalName;
            this.PrincipalDisplayName = principalDisplayName;
        }

        #region ICamlExpression Members

        /// <summary>
        /// Passing this selects the visitor's PeopleGroupExpression overload.
        /// </summary>
        public void Accept(IExpressionVisitor expressionVisitor)
        {
            expressionVisitor.Visit(this);
        }

        #endregion
    }
}
