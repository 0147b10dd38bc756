/*
 * Function node that takes one DateTime parameter and returns its hour as an Integer. The count is
 * checked before the type in both CalculateType and Calculate, so Calculate can run without a
 * prior type check.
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
    /// Returns the hour portion of a DATETIME value. The range of returned values is from 0 to 23
    /// </summary>
    public class HourFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression firstParameter = this.Parameters[0];

                // Any parameter typed other than DateTime raises ParameterTypeNotMatchException.
                if (firstParameter.CalculateType() == SPFieldType.DateTime)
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
            if (this.Parameters.Count == 1)
            {
                Expression firstParameter = this.Parameters[0];

                if (firstParameter.CalculateType() == SPFieldType.DateTime)
                {
                    // Reads the hour from the value as given, with no time-zone shift here: 14:30
                    // gives 14, and 00:05 gives 0.
                    return Convert.ToDateTime(firstParameter.Calculate(item)).Hour;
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
