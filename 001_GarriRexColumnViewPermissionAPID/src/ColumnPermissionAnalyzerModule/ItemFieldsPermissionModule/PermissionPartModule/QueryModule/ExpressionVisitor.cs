/*
 * Builds CAML query text by walking an expression tree with double dispatch. Or nodes write <Or>,
 * then their left and right children in that order, then </Or>, while people/group leaves write
 * one <Eq> test on a User value. Text accumulates in QueryString, so reusing one visitor for a
 * second tree appends to the first tree's output.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    internal class ExpressionVisitor : IExpressionVisitor
    {
        public StringBuilder QueryString { get; private set; }

        public ExpressionVisitor()
        {
            QueryString = new StringBuilder();
        }

        #region IExpressionVisitor Members

        public void Visit(OrCamlExpression orCamlExpression)
        {
            QueryString.Append("<Or>");
            orCamlExpression.LeftExpression.Accept(this);
            orCamlExpression.RightExpression.Accept(this);
            QueryString.Append("</Or>");
        }

        public void Visit(PeopleGroupExpression peopleGroupExpression)
        {
            // The display name goes in with XML special characters escaped.
            QueryString.AppendFormat(
                "<Eq><FieldRef Name='{0}' /><Value Type='User'>{1}</Value></Eq>",
                GetFieldRefName(peopleGroupExpression.FieldInternalName),
                SecurityElement.Escape(peopleGroupExpression.PrincipalDisplayName)
                );
        }

        /// <summary>
        /// Maps the display names 'Created By' and 'Modified By' to the internal names Author and
        /// Editor; any other name passes through unchanged, so 'Owner' stays 'Owner'.
        /// </summary>
        private string GetFieldRefName(string fieldName)
        {
            if (fieldName == "Created By")
            {
                return "Author";
            }
            else if (fieldName == "Modified By")
            {
                return "Editor";
            }
            else
            {
                return fieldName;
            }
        }

        #endregion
    }
}
