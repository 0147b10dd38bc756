/*
 * Thrown when a function node's arguments have the wrong field types; it is built from a message
 * or from the failing node.
 */
namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class ParameterTypeNotMatchException : CalculationException
    {
        public ParameterTypeNotMatchException(string message)
            : base(message) { }

        public ParameterTypeNotMatchException(Node errorNode)
            : base(errorNode) { }
    }
}
