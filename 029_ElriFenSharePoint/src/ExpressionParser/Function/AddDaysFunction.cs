/*
 * Implements a two-argument add-days function for the expression tree. CalculateType checks that
 * the first argument is DateTime and the second Number or Currency, then reports DateTime.
 * Calculate repeats the same checks, evaluates both arguments against a list item and adds the day
 * count. A wrong argument count raises ParameterCountException, and wrong types raise
 * ParameterTypeNotMatchException.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class AddDaysFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 2)
            {
                Expression dateExpression = Parameters[0];
                Expression dayCountExpression = Parameters[1];

                if (dateExpression.CalculateType() == SPFieldType.DateTime)
                {
                    if (dayCountExpression.CalculateType() == SPFieldType.Number
                        || dayCountExpression.CalculateType() == SPFieldType.Currency)
                    {
                        return SPFieldType.DateTime;
                    }
                }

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
                Expression dateExpression = Parameters[0];
                Expression dayCountExpression = Parameters[1];

                if (dateExpression.CalculateType() == SPFieldType.DateTime)
                {
                    if (dayCountExpression.CalculateType() == SPFieldType.Number
                        || dayCountExpression.CalculateType() == SPFieldType.Currency)
                    {
                        // Convert turns a null date into DateTime.MinValue and a null count into
                        // 0. The count may be fractional or negative: 1.5 adds 36 hours and -2
                        // goes back two days. AddDays throws ArgumentOutOfRangeException if the
                        // result leaves the DateTime range.
                        DateTime date = System.Convert.ToDateTime(dateExpression.Calculate(item));
                        double dayCount = System.Convert.ToDouble(dayCountExpression.Calculate(item));

                        return date.AddDays(dayCount);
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
