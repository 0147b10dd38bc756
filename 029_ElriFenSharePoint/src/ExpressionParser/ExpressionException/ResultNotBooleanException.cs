/*
 * Reports a calculation error against the expression node passed in, and hands that node to the
 * base exception.
 */
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class ResultNotBooleanException : CalculationException
    {
        public ResultNotBooleanException(Node errorNode) : base(errorNode) { }
    }
}
