using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// This function returns integer value of a given date value.
    /// </summary>
    public class DayFunction : FunctionNode
    {
        /// <summary>
        /// Verifies if this node is correct.
        /// Gets the Microsoft.SharePoint.SPFieldType of this node results.
        /// </summary>
		/// <param name="list"></param>
        /// <returns>SPFieldType.Integer</returns>
        /// <exception cref="ParameterTypeNotMatchException">Parameter is not of type SPFieldType.DateTime.</exception>
        /// <exception cref="ParameterCountException">Isn't just one parameter.</exception>
        public override SPFieldType CalculateType(SPList list)
        {
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];

                // Only a date and time parameter is accepted. Text that holds a date is rejected.
                if (expression.CalculateType() == SPFieldType.DateTime)
                    return SPFieldType.Integer;
                else
                    throw new ParameterTypeNotMatchException(this);
            }
            else
                throw new ParameterCountException(this);
        }

        /// <summary>
        /// Calculates the value of this node and returns it.
        /// If this node is containing other nodes it will calculate theirs values to.
        /// </summary>
        /// <param name="item">The current item, the item the expression will be checked against.</param>
        /// <returns></returns>
        /// <exception cref="ParameterTypeNotMatchException">Parameter is not of type SPFieldType.DateTime.</exception>
        /// <exception cref="ParameterCountException">Isn't just one parameter.</exception>
        public override object Calculate(SPListItem item)
        {
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];

                if (expression.CalculateType() == SPFieldType.DateTime)
                {
                    // Returns the day of the month, 1 to 31, ignoring time of day. A null value
                    // converts to DateTime.MinValue, so an empty date yields 1. The value is used
                    // as received, with no time zone conversion.
                    return Convert.ToDateTime(expression.Calculate(item)).Day;
                }
                else
                    throw new ParameterTypeNotMatchException(this);
            }
            else
                throw new ParameterCountException(this);
        }
    }
}
