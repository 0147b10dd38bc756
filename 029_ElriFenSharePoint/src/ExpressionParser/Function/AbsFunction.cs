/*
 * Absolute-value function node taking exactly one Number or Integer parameter and returning a
 * result of that same type. CalculateType and Calculate run the same checks in the same order:
 * CheckNode, then the parameter count, then the parameter's type. A formula that passes type
 * checking therefore takes the same branch when it is evaluated.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// Return Math.Abs(N), absolute value.
    /// </summary>
    public class AbsFunction : FunctionNode
    {
        /// <summary>
        /// Calculate expression node type.
        /// </summary>
        /// <param name="list">SharePoint list.</param>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression expr = Parameters[0];
                // The parameter's type is asked for here and again in the else-if rather than
                // stored. Anything other than Number or Integer is rejected.
                if (expr.CalculateType() == SPFieldType.Number)
                {
                    return SPFieldType.Number;
                }
                else if (expr.CalculateType() == SPFieldType.Integer)
                {
                    return SPFieldType.Integer;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        /// <summary>
        /// Calculate current object indicated by expression.
        /// </summary>
        /// <param name="item">SharePoint item.</param>
        /// <returns>Result.</returns>
        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (Parameters.Count == 1)
            {
                Expression expr = Parameters[0];
                if (expr.CalculateType() == SPFieldType.Number)
                {
                    // Number values are handled as double, so -2.5 gives 2.5.
                    double result = Convert.ToDouble(expr.Calculate(item));
                    return Math.Abs(result);
                }
                else if (expr.CalculateType() == SPFieldType.Integer)
                {
                    int result = Convert.ToInt32(expr.Calculate(item));
                    // Integer values stay int, which keeps the result type Integer: -7 gives 7.
                    // Math.Abs throws OverflowException for Int32.MinValue.
                    return Math.Abs(result);
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }
    }
}
