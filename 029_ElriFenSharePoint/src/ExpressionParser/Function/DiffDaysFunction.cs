/*
 * Expression function that gives the difference between two DateTime arguments in days.
 * CalculateType accepts exactly two DateTime parameters and reports Number, and Calculate repeats
 * the same checks before evaluating them against an item. A wrong count raises
 * ParameterCountException and wrong types raise ParameterTypeNotMatchException.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class DiffDaysFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 2)
            {
                Expression param1 = Parameters[0];
                Expression param2 = Parameters[1];
                //两个日期相减
                if (param1.CalculateType() == SPFieldType.DateTime && param2.CalculateType() == SPFieldType.DateTime)
                {
                    return SPFieldType.Number;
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

            if (Parameters.Count == 2)
            {
                Expression param1 = Parameters[0];
                Expression param2 = Parameters[1];
                //两个日期相减
                if (param1.CalculateType() == SPFieldType.DateTime && param2.CalculateType() == SPFieldType.DateTime)
                {
                    DateTime date1 = Convert.ToDateTime(param1.Calculate(item));
                    DateTime date2 = Convert.ToDateTime(param2.Calculate(item));

                    // The first argument minus the second, in fractional days: 36 hours later
                    // gives 1.5, and the reverse order gives -1.5.
                    TimeSpan span = date1.Subtract(date2);
                    return span.TotalDays;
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
