using System;
using Microsoft.SharePoint;
using ElriFen.Core.Calculator.DataTypes;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Core.Calculator
{
    /// <summary>
    /// A parsed condition of the Calculator API: 029's Expression, its type given as a data type class.
    /// </summary>
    public class ExpressionTree
    {
        private readonly Expression expression;

        public ExpressionTree(Expression expression)
        {
            this.expression = expression;
        }

        public Expression Expression
        {
            get { return expression; }
        }

        public Type CalculateType()
        {
            return DataType.GetDataType(expression.CalculateType());
        }

        public DataType Calculate()
        {
            return DataType.Create(expression.CalculateType(), expression.Calculate());
        }
    }
}
