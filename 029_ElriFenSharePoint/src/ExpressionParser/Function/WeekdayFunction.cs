/*
 * Implements a one-argument weekday function that takes exactly one DateTime-typed parameter and
 * yields an integer.
 */
using System;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class WeekdayFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            // CheckNode runs first in both methods. The count is checked before the type, so a
            // wrong count raises ParameterCountException even when the type is also wrong.
            CheckNode();
            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                if (exp.CalculateType() == SPFieldType.DateTime)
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

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                if (exp.CalculateType() == SPFieldType.DateTime)
                {
                    // Casting DayOfWeek gives 0 for Sunday through 6 for Saturday, so a Wednesday
                    // yields 3. A null value converts to DateTime.MinValue, a Monday, giving 1.
                    return (int)Convert.ToDateTime(exp.Calculate(item)).DayOfWeek;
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
