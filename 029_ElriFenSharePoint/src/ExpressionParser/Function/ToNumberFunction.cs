using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// This function converts the value of argument to value of the type System.Double.
    /// </summary>
    public class ToNumberFunction : FunctionNode
    {
        /// <summary>
        /// Verifies if this node is correct.
        /// Gets the Microsoft.SharePoint.SPFieldType of this node results.
        /// </summary>
		/// <param name="list"></param>
        /// <returns>SPFieldType.Number</returns>
        /// <exception cref="ParameterTypeNotMatchException">
        /// Parameter is not of type SPFieldType.Integer, SPFieldType.Number, SPFieldType.Text, SPFieldType.Lookup or SPFieldType.MultiChoice.
        /// </exception>
        /// <exception cref="ParameterCountException">Isn't just one parameter.</exception>
        public override SPFieldType CalculateType(SPList list)
        {
            // CheckNode runs before the count check, so whatever it rejects is reported before a
            // wrong parameter count is.
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];

                // The five accepted types must match the cases in Calculate. A type allowed here
                // but missing there fails only when a value is calculated.
                switch (expression.CalculateType())
                {
                    case SPFieldType.Number:
                    case SPFieldType.Integer:
                    case SPFieldType.Text:
                    case SPFieldType.Lookup:
                    case SPFieldType.MultiChoice:
                        return SPFieldType.Number;
                    default:
                        throw new ParameterTypeNotMatchException(this);
                }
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
        /// <exception cref="ParameterTypeNotMatchException">
        /// Parameter is not of type SPFieldType.Integer, SPFieldType.Number, SPFieldType.Text, SPFieldType.Lookup or SPFieldType.MultiChoice.
        /// </exception>
        /// <exception cref="ParameterCountException">Isn't just one parameter.</exception>
        /// <exception cref="TypeConvertException">It is not possible to convert text value to double type.</exception>
        public override object Calculate(SPListItem item)
        {
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];
                SPFieldType paraType = expression.CalculateType();

                switch (paraType)
                {
                    case SPFieldType.Number:
                        // Returned without conversion, so the result is whatever object the
                        // parameter produced.
                        return expression.Calculate(item);
                    case SPFieldType.Integer:
						// Integer values widen exactly, e.g. 7 becomes 7.0.
						return Convert.ToDouble(expression.Calculate(item));
                    case SPFieldType.Text:
						string valueNumber = Convert.ToString(expression.Calculate(item));
                        // Parsing uses the server's current culture, so the decimal separator that
                        // is accepted depends on its locale. Any failure, including a format error
                        // or overflow, surfaces as TypeConvertException.
                        try
                        {
                            return Convert.ToDouble(valueNumber);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
                    case SPFieldType.Lookup:
						// Lookup and multi-choice values are first reduced to one text value, then
						// parsed the same way as plain text.
						string valueLookup = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.Lookup, expression.Calculate(item));
                        try
                        {
                            return Convert.ToDouble(valueLookup);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
                    case SPFieldType.MultiChoice:
						string valueMultiChoice = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.MultiChoice, expression.Calculate(item));
                        try
                        {
                            return Convert.ToDouble(valueMultiChoice);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
                    default:
                        throw new ParameterTypeNotMatchException(this);
                }
            }
            else
                throw new ParameterCountException(this);
        }
    }
}
