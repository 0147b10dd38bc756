/*
 * Substring function node with two or three parameters: a source value, a start index and an
 * optional length. CalculateType accepts Text, Lookup or MultiChoice as the source and Number or
 * Integer for the rest, and reports Text. Calculate checks the types again and converts the index
 * and length to int. It turns Text and Choice sources into a string directly and MultiChoice and
 * Lookup sources through FieldUtility.GetSingleTextValue with the item's web, then applies
 * String.Substring.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    /// <summary>
    /// Get sub string from target string.
    /// </summary>
    public class SubStringFunction : FunctionNode
    {
        /// <summary>
        /// Calculate expression node type.
        /// </summary>
        /// <param name="list">SharePoint list.</param>
        public override SPFieldType CalculateType(SPList list)
        {
            this.CheckNode();

            if (this.Parameters.Count == 2)
            {
                Expression expr1 = this.Parameters[0];
                SPFieldType type1 = expr1.CalculateType();

                Expression expr2 = this.Parameters[1];
                SPFieldType type2 = expr2.CalculateType();

                // The source must be one of the three textual types and the start index numeric;
                // the text is not evaluated during type checking.
                if ((type1 == SPFieldType.Text
                        || type1 == SPFieldType.Lookup
                    || type1 == SPFieldType.MultiChoice)
                    && (type2 == SPFieldType.Number || type2 == SPFieldType.Integer))
                {
                    return SPFieldType.Text;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else if (this.Parameters.Count == 3)
            {
                Expression expr1 = this.Parameters[0];
                SPFieldType type1 = expr1.CalculateType();

                Expression expr2 = this.Parameters[1];
                SPFieldType type2 = expr2.CalculateType();

                Expression expr3 = this.Parameters[2];
                SPFieldType type3 = expr3.CalculateType();

                if ((type1 == SPFieldType.Text
                        || type1 == SPFieldType.Lookup
                        || type1 == SPFieldType.MultiChoice)
                    && (type2 == SPFieldType.Number || type2 == SPFieldType.Integer)
                    && (type3 == SPFieldType.Number || type3 == SPFieldType.Integer))
                {
                    return SPFieldType.Text;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                // Any count other than two or three throws ParameterCountException.
                throw new ParameterCountException(this);
            }
        }

        /// <summary>
        /// Calculate current object indicated by expression.
        /// </summary>
        /// <param name="item">SharePoint item.</param>
        /// <returns>Result.</returns>
        public override object Calculate(SPListItem item)
        {
            this.CheckNode();

            if (this.Parameters.Count == 2)
            {
                Expression expr1 = this.Parameters[0];
                SPFieldType type1 = expr1.CalculateType();

                Expression expr2 = this.Parameters[1];
                SPFieldType type2 = expr2.CalculateType();

                // The index type is checked before the source type, so a non-numeric index throws
                // before the source is looked at.
                if (type2 == SPFieldType.Number || type2 == SPFieldType.Integer)
                {
                    // Convert.ToInt32 rounds a Number index to the nearest even integer: 2.5 gives
                    // 2 and 3.5 gives 4.
                    int startIndex = Convert.ToInt32(expr2.Calculate(item));

                    if (type1 == SPFieldType.Text
                        || type1 == SPFieldType.Choice)
                    {
                        string text = Convert.ToString(expr1.Calculate(item));
                        // Substring("Hello", 2) gives llo. An index equal to the length gives an
                        // empty string, and a larger or negative one throws
                        // ArgumentOutOfRangeException. A null source becomes an empty string
                        // through Convert.ToString.
                        return text.Substring(startIndex);
                    }
                    else if (type1 == SPFieldType.MultiChoice)
                    {
                        // This branch reads item.Web, so it needs a real item; the web goes with
                        // the raw value to GetSingleTextValue.
                        string text = FieldUtility.GetSingleTextValue(item.Web, type1, expr1.Calculate(item));
                        return text.Substring(startIndex);
                    }
                    else if (type1 == SPFieldType.Lookup)
                    {
                        string text = FieldUtility.GetSingleTextValue(item.Web, type1, expr1.Calculate(item));
                        return text.Substring(startIndex);
                    }
                    else
                    {
                        // Any other source type, such as Number or DateTime, fails only here, at
                        // evaluation.
                        throw new ParameterTypeNotMatchException(this);
                    }
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else if (this.Parameters.Count == 3)
            {
                Expression expr1 = this.Parameters[0];
                SPFieldType type1 = expr1.CalculateType();

                Expression expr2 = this.Parameters[1];
                SPFieldType type2 = expr2.CalculateType();

                Expression expr3 = this.Parameters[2];
                SPFieldType type3 = expr3.CalculateType();

                if (type2 == SPFieldType.Number || type2 == SPFieldType.Integer)
                {
                    if (type3 == SPFieldType.Number || type3 == SPFieldType.Integer)
                    {
                        // Start and length are both evaluated before the source.
                        int startIndex = Convert.ToInt32(expr2.Calculate(item));
                        int length = Convert.ToInt32(expr3.Calculate(item));

                        if (type1 == SPFieldType.Text
                            || type1 == SPFieldType.Choice)
                        {
                            string text = Convert.ToString(expr1.Calculate(item));
                            // Substring("Hello", 1, 3) gives ell. A negative length, or a start
                            // plus length past the end, throws ArgumentOutOfRangeException.
                            return text.Substring(startIndex, length);
                        }
                        else if (type1 == SPFieldType.MultiChoice)
                        {
                            string text = FieldUtility.GetSingleTextValue(item.Web, type1, expr1.Calculate(item));
                            return text.Substring(startIndex, length);
                        }
                        else if (type1 == SPFieldType.Lookup)
                        {
                            string text = FieldUtility.GetSingleTextValue(item.Web, type1, expr1.Calculate(item));
                            return text.Substring(startIndex, length);
                        }
                        else
                        {
                            throw new ParameterTypeNotMatchException(this);
                        }
                    }
                    else
                    {
                        throw new ParameterTypeNotMatchException(this);
                    }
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
