/*
 * Function node that returns a date moved by a whole number of years. CalculateType and Calculate
 * both check the parameter count first and the types second, so a wrong count is reported before
 * wrong types. Calculate does not rely on CalculateType having been called.
 */
using System;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using SPFieldType = Microsoft.SharePoint.SPFieldType;
using SPList = Microsoft.SharePoint.SPList;
using SPListItem = Microsoft.SharePoint.SPListItem;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// Adds the specified number of years to the value.
    /// </summary>
    public class AddYearsFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            if (this.Parameters.Count == 2)
            {
                Expression firstParameter = Parameters[0];
                Expression secondParameter = Parameters[1];

                // The first parameter must be typed DateTime and the second Integer; the list
                // argument is not used, since each parameter reports its own type.
                if (firstParameter.CalculateType() == SPFieldType.DateTime && secondParameter.CalculateType() == SPFieldType.Integer)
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
                Expression firstParameter = this.Parameters[0];
                Expression secondParameter = this.Parameters[1];

                if (firstParameter.CalculateType() == SPFieldType.DateTime && secondParameter.CalculateType() == SPFieldType.Integer)
                {
                    DateTime dt = Convert.ToDateTime(firstParameter.Calculate(item));
                    int year = Convert.ToInt32(secondParameter.Calculate(item));
                    // AddYears clamps a leap day, so 29 Feb 2012 plus 1 gives 28 Feb 2013. A
                    // negative count goes back in time, and a result past year 9999 throws
                    // ArgumentOutOfRangeException.
                    return dt.AddYears(year);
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
