using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// Adds a number of days to a date. The first parameter must be DateTime, and the second must
    /// be Number or Currency. The result is DateTime.
    /// </summary>
    public class AddDaysFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 2)
            {
                Expression daysExpression = Parameters[0];
                Expression resultExpression = Parameters[1];

                if (daysExpression.CalculateType() == SPFieldType.DateTime)
                {
                    if (resultExpression.CalculateType() == SPFieldType.Number
                        || resultExpression.CalculateType() == SPFieldType.Currency)
                    {
                        return SPFieldType.DateTime;
                    }
                }

                // Wrong parameter types are reported here, and a wrong count is reported
                // separately below.
                throw new ParameterTypeNotMatchException(this);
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
                Expression daysExpression = Parameters[0];
                Expression resultExpression = Parameters[1];

                if (daysExpression.CalculateType() == SPFieldType.DateTime)
                {
                    if (resultExpression.CalculateType() == SPFieldType.Number
                        || resultExpression.CalculateType() == SPFieldType.Currency)
                    {
                        DateTime daysResult = System.Convert.ToDateTime(daysExpression.Calculate(item));
                        // The day count is a double, so fractions count. For example, adding 1.5
                        // to midnight on a date gives noon on the next day, a shift of 36 hours.
                        double resultResult = System.Convert.ToDouble(resultExpression.Calculate(item));

                        return daysResult.AddDays(resultResult);
                    }
                }

                throw new ParameterTypeNotMatchException(this);
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }
    }
}
