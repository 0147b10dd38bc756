/*
 * Raised by function nodes whose parameter count differs from what they accept.
 */
namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class ParameterCountException:CalculationException
    {
        public ParameterCountException(string message) : base(message) { }

        public ParameterCountException(Node errorNode) : base(errorNode) { }
    }
}
