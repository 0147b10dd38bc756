/*
 * Carries an expression calculation error described only by a message, not by a failing node.
 */
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class FieldNotFoundException : CalculationException
    {
        public FieldNotFoundException(string message) : base(message) { }
    }
}
