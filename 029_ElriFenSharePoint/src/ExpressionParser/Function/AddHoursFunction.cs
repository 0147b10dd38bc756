/*
 * Implements a two-argument expression function that moves a date-time by a number of hours.
 * CalculateType checks the argument count and types and reports DateTime as the result type.
 * Calculate repeats the same checks, then evaluates both arguments against a list item and adds
 * the hours. Both methods run CheckNode before anything else.
 */
using System;

using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class AddHoursFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            // Exactly two arguments are accepted. Any other count raises ParameterCountException.
            // A first argument that isn't DateTime, or a second that is neither Integer nor
            // Number, raises ParameterTypeNotMatchException.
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
                    // The count is converted to double so fractional hours survive: 1.5 adds 1
                    // hour 30 minutes, and a negative count moves the date back.
                    double count = Convert.ToDouble(expr2.Calculate(item));
                    return date.AddHours(count);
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
