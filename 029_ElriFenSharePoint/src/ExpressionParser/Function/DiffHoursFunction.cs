/*
 * Expression function that returns the time between two dates as a number of hours. Type checking
 * and evaluation apply the same rules: there must be exactly two parameters, both typed DateTime.
 * Otherwise a count or type-mismatch exception is thrown.
 */
using System;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class DiffHoursFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 2)
            {
                Expression exp1 = Parameters[0];
                Expression exp2 = Parameters[1];

                if (exp1.CalculateType() == SPFieldType.DateTime &&
                    exp2.CalculateType() == SPFieldType.DateTime)
                {
                    return SPFieldType.Number;
                }

                // Reached when there are two parameters but at least one is not typed DateTime.
                throw new ParameterTypeNotMatchException(this);
            }

            throw new ParameterCountException(this);
        }

        public override object Calculate(SPListItem item)
        {
            if (Parameters.Count == 2)
            {
                Expression exp1 = Parameters[0];
                Expression exp2 = Parameters[1];

                if (exp1.CalculateType() == SPFieldType.DateTime &&
                    exp2.CalculateType() == SPFieldType.DateTime)
                {
                    DateTime firstDate = Convert.ToDateTime(exp1.Calculate(item));
                    DateTime secondDate = Convert.ToDateTime(exp2.Calculate(item));

                    // The result is the first date minus the second, in fractional hours. For
                    // example, 3 Jan 12:00 minus 2 Jan 06:00 gives 30.0, and swapping the two
                    // gives -30.0.
                    return firstDate.Subtract(secondDate).TotalHours;
                }

                throw new ParameterTypeNotMatchException(this);
            }

            throw new ParameterCountException(this);
        }
    }
}
