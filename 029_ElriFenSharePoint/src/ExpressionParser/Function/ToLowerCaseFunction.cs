/*
 * Expression function that lower-cases one text-like parameter. CalculateType accepts a Text, Note
 * or Choice parameter and reports the result as Text. Calculate reads the parameter's value and
 * passes Note and Choice values through FieldUtility.GetSingleTextValue with the item's web to get
 * one string. It then lower-cases that string. Any other parameter count or type raises a count or
 * type-mismatch exception.
 */
using System;

using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class ToLowerCaseFunction:FunctionNode
    {
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                SPFieldType type = exp.CalculateType();

                switch (type)
                {
                    // All three accepted types report Text, so callers treat the result as a plain
                    // string whatever the source field was.
                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.Choice:
                        return SPFieldType.Text;
                    default:
                        break;
                }

                throw new ParameterTypeNotMatchException(this);
            }

            throw new ParameterCountException(this);
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                SPFieldType type = exp.CalculateType();

                string text = string.Empty;
                switch (type)
                {
                    case SPFieldType.Text:
                        // Convert.ToString turns a null value into an empty string, so an empty
                        // field yields empty text rather than an exception at ToLower.
                        text = Convert.ToString(exp.Calculate(item));
                        break;
                    case SPFieldType.Note:
                        text = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.Note, exp.Calculate(item));
                        break;
                    case SPFieldType.Choice:
                        text = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.Choice, exp.Calculate(item));
                        break;
                    default:
                        throw new ParameterTypeNotMatchException(this);
                }

                // ToLower uses the current culture's casing rules.
                return text.ToLower();
            }

            throw new ParameterCountException(this);
        }
    }
}
