/*
 * Date-part function node that takes exactly one DateTime parameter and returns a DateTime.
 * CalculateType checks the parameter count and type and reports DateTime. Calculate repeats the
 * same checks before converting the value and cutting off its time of day.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// Get the Date part of indicated DateTime.
    /// </summary>
    public class GetDateFunction : FunctionNode
    {
        /// <summary>
        /// Calculate expression node type.
        /// </summary>
        /// <param name="list">SharePoint list.</param>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            // Any count other than one throws ParameterCountException, both here and in Calculate.
            if (Parameters.Count == 1)
            {
                Expression expr = Parameters[0];
                if (expr.CalculateType() == SPFieldType.DateTime)
                {
                    return SPFieldType.DateTime;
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
                if (expr.CalculateType() == SPFieldType.DateTime)
                {
                    DateTime dateTime = Convert.ToDateTime(expr.Calculate(item));
                    // .Date sets the time of day to midnight and keeps the DateTime's kind, so a
                    // value at 15:42 becomes the same day at 00:00.
                    return dateTime.Date;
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
