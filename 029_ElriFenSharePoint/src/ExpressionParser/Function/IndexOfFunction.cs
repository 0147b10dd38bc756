/*
 * Evaluates a two-parameter function that returns, as an Integer, the position of the second
 * argument's text within the first's. CalculateType and Calculate apply the same rules: exactly
 * two parameters, a first parameter of type Text, Note, MultiChoice or Lookup, and a second of
 * type Text, MultiChoice or Lookup, so Note is accepted only first. Both values are reduced to one
 * string each by FieldUtility.GetSingleTextValue before the search.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class IndexOfFunction : FunctionNode
    {
        public override Microsoft.SharePoint.SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            if (Parameters.Count == 2)
            {
                Expression exp1 = Parameters[0];
                Expression exp2 = Parameters[1];

                SPFieldType parameter1Type = exp1.CalculateType();
                SPFieldType parameter2Type = exp2.CalculateType();

                if ((parameter1Type == SPFieldType.Text || parameter1Type == SPFieldType.Note
                    || parameter1Type == SPFieldType.MultiChoice || parameter1Type == SPFieldType.Lookup)
                    && (parameter2Type == SPFieldType.Text
                    || parameter2Type == SPFieldType.MultiChoice || parameter2Type == SPFieldType.Lookup))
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
            if (Parameters.Count == 2)
            {
                Expression exp1 = Parameters[0];
                Expression exp2 = Parameters[1];

                // Types come from the parameter expressions themselves; the list argument of
                // CalculateType plays no part in either method.
                SPFieldType parameter1Type = exp1.CalculateType();
                SPFieldType parameter2Type = exp2.CalculateType();

                if ((parameter1Type == SPFieldType.Text || parameter1Type == SPFieldType.Note
                    || parameter1Type == SPFieldType.MultiChoice || parameter1Type == SPFieldType.Lookup)
                    && (parameter2Type == SPFieldType.Text
                    || parameter2Type == SPFieldType.MultiChoice || parameter2Type == SPFieldType.Lookup))
                {
                    string text = FieldUtility.GetSingleTextValue(item.Web, parameter1Type, exp1.Calculate(item));
                    string searchText = FieldUtility.GetSingleTextValue(item.Web, parameter2Type, exp2.Calculate(item));
                    try
                    {
                        // string.IndexOf returns the zero-based position or -1: text "abcabc" with
                        // search "ca" gives 2, and an empty search gives 0.
                        return text.IndexOf(searchText);
                    }
                    catch (ArgumentNullException)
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
