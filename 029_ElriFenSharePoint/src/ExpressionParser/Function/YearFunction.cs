/*
 * Extracts the year from a date-time argument as an integer expression value. CalculateType and
 * Calculate both require exactly one argument of type DateTime. Otherwise they throw
 * ParameterCountException or ParameterTypeNotMatchException. Calculate then evaluates the argument
 * for the item and returns its Year.
 */
using System;
using System.Security.Cryptography;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.Common;
using Microsoft.SharePoint.WorkflowActions;
using Microsoft.SharePoint.Workflow.Navigation;
using System.Workflow.ComponentModel;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// YEAR()
    /// </summary>
    public class YearFunction : FunctionNode
    {
        /// <summary>
        /// Only reports the type. Integer is the result for a single DateTime argument, and nothing
        /// is evaluated.
        /// </summary>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression parameter = this.Parameters[0];
                if (parameter.CalculateType() == SPFieldType.DateTime)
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
                Expression parameter = this.Parameters[0];
                if (parameter.CalculateType() == SPFieldType.DateTime)
                {
                    // Convert.ToDateTime turns a null value into DateTime.MinValue, so an empty
                    // date yields year 1 rather than an error.
                    DateTime parameterValue = Convert.ToDateTime(parameter.Calculate(item));
                    return parameterValue.Year;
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
