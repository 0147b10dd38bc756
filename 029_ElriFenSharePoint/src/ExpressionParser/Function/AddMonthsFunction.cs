/*
 * Implements a two-argument expression function that shifts a date-time by a number of months.
 * CalculateType and Calculate apply the same count and type checks as the hours variant.
 * CalculateType reports DateTime; Calculate evaluates both arguments for the given list item and
 * applies DateTime.AddMonths.
 */
using System;

using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class AddMonthsFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (this.Parameters.Count == 2)
            {
                Expression expr1 = this.Parameters[0];
                Expression expr2 = this.Parameters[1];
                if (expr1.CalculateType() == SPFieldType.DateTime &&
                    (expr2.CalculateType() == SPFieldType.Integer ||
                     expr2.CalculateType() == SPFieldType.Number))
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

        public override object Calculate(SPListItem item)
        {
            CheckNode();

            if (this.Parameters.Count == 2)
            {
                Expression expr1 = this.Parameters[0];
                Expression expr2 = this.Parameters[1];
                if (expr1.CalculateType() == SPFieldType.DateTime &&
                    (expr2.CalculateType() == SPFieldType.Integer ||
                     expr2.CalculateType() == SPFieldType.Number))
                {
                    DateTime date = Convert.ToDateTime(expr1.Calculate(item));
                    // Unlike the hours case, the count becomes an int, so a Number argument loses
                    // its fraction. Convert.ToInt32 rounds a double to the nearest integer with
                    // ties to even, so 2.5 gives 2 and 3.5 gives 4.
                    int count = Convert.ToInt32(expr2.Calculate(item));
                    // AddMonths keeps the day of the month where it can and otherwise clamps to
                    // the month's last day, so the 31st plus one month lands on the last day of a
                    // shorter month.
                    return date.AddMonths(count);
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
