/*
 * A CalculationException subtype built from a message alone, with no node attached.
 */
namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class RootNodeNotReturnBooleanException : CalculationException
    {
        public RootNodeNotReturnBooleanException(string message)
            : base(message)
        {
        }
    }
}
