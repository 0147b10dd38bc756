/*
 * Implements a one-argument expression function that keeps only the time of day of a DateTime
 * argument. In both CalculateType and Calculate, a count other than one or a non-DateTime argument
 * raises the matching parameter exception.
 */
using System;

using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class GetTimeFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (this.Parameters.Count == 1)
            {
                Expression expr1 = this.Parameters[0];
                if (expr1.CalculateType() == SPFieldType.DateTime)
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

            if (this.Parameters.Count == 1)
            {
                Expression expr1 = this.Parameters[0];
                if (expr1.CalculateType() == SPFieldType.DateTime)
                {
                    DateTime time = Convert.ToDateTime(expr1.Calculate(item));
                    // Subtracting the date part leaves the time of day as a TimeSpan, which is
                    // then added to DateTime.MinValue's date. So 14:30:05 on any day becomes
                    // 14:30:05 on the first day of year 1, and results compare by time alone.
                    return DateTime.MinValue.Date.Add(time.Subtract(time.Date));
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
