/*
 * Implements a one-argument upper-case function that accepts Text, User and Lookup arguments and
 * reports Text. Calculate evaluates the argument, turns User and Lookup values into their single
 * text form through FieldUtility.GetSingleTextValue, and upper-cases the result.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class ToUpperCaseFunction : FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression textExpression = Parameters[0];
                SPFieldType textType = textExpression.CalculateType();

                // Any other argument type, such as Number or DateTime, raises
                // ParameterTypeNotMatchException.
                switch (textType)
                {
                    case SPFieldType.Text:
                    case SPFieldType.User:
                    case SPFieldType.Lookup:
                        return SPFieldType.Text;
                    default:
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

            if (Parameters.Count == 1)
            {
                Expression textExpression = Parameters[0];
                SPFieldType textType = textExpression.CalculateType();


                switch (textType)
                {
                    case SPFieldType.Text:

                        // Convert.ToString returns an empty string for null, so an empty value
                        // upper-cases to an empty string instead of failing.
                        string text = System.Convert.ToString(textExpression.Calculate(item));
                        // ToUpper applies the current culture's casing rules.
                        return text.ToUpper();
                    case SPFieldType.User:
                        string userText = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.User, textExpression.Calculate(item));
                        return userText.ToUpper();
                    case SPFieldType.Lookup:
                        string lookupText = FieldUtility.GetSingleTextValue( item.Web, SPFieldType.Lookup, textExpression.Calculate(item));
                        return lookupText.ToUpper();
                    default:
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
