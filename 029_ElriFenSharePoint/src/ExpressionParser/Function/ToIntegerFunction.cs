using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// This function converts the value of argument to value of the type System.Int32.
    /// </summary>
    public class ToIntegerFunction : FunctionNode
    {
        /// <summary>
        /// Verifies if this node is correct.
        /// Gets the Microsoft.SharePoint.SPFieldType of this node results.
        /// </summary>
		/// <param name="list"></param>
        /// <returns>SPFieldType.Integer</returns>
        /// <exception cref="ParameterTypeNotMatchException">
        /// Parameter is not of type SPFieldType.Integer, SPFieldType.Number, SPFieldType.Text, SPFieldType.Lookup or SPFieldType.MultiChoice.
        /// </exception>
        /// <exception cref="ParameterCountException">Isn't just one parameter.</exception>
        public override SPFieldType CalculateType(SPList list)
        {
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];

                switch (expression.CalculateType())
                {
                    case SPFieldType.Number:
                    case SPFieldType.Integer:
                    case SPFieldType.Text:
                    case SPFieldType.Lookup:
                    case SPFieldType.MultiChoice:
                        return SPFieldType.Integer;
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
        /// <exception cref="TypeConvertException">It is not possible to convert text value to int type.</exception>
        public override object Calculate(SPListItem item)
        {
            // CheckNode runs before the count check, so whatever it rejects is reported before a
            // wrong parameter count is.
            this.CheckNode();
            if (this.Parameters.Count == 1)
            {
                Expression expression = this.Parameters[0];
                SPFieldType paraType = expression.CalculateType();

                // The accepted types must match those in CalculateType. A type allowed there but
                // missing here throws ParameterTypeNotMatchException only when a value is
                // calculated.
                switch (paraType)
                {
                    case SPFieldType.Integer:
                        return expression.Calculate(item);
                    case SPFieldType.Number:
						// Rounds half to even, e.g. 2.5 gives 2 and 3.5 gives 4. This call is
						// outside any try, so a value beyond Int32 range raises OverflowException,
						// not TypeConvertException.
						return Convert.ToInt32(expression.Calculate(item));
                    case SPFieldType.Text:
						string valueNumber = Convert.ToString(expression.Calculate(item));
                        // Text must hold a whole number. "2.5" fails here rather than being
                        // rounded, and every failure becomes TypeConvertException.
                        try
                        {
                            return Convert.ToInt32(valueNumber);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
                    case SPFieldType.Lookup:
						// Lookup and multi-choice values are reduced to a single text value first,
						// which must then parse as a whole number.
						string valueLookup = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.Lookup, expression.Calculate(item));
                        try
                        {
                            return Convert.ToInt32(valueLookup);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
					case SPFieldType.MultiChoice:
						string valueMultiChoice = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.MultiChoice, expression.Calculate(item));
                        try
                        {
                            return Convert.ToInt32(valueMultiChoice);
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
