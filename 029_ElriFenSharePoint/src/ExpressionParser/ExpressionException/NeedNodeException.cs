/*
 * Signals a missing operand node, built from the offending node or from a plain message.
 */
namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class NeedNodeException : CalculationException
    {
        public NeedNodeException(string message)
            :base(message)
        {
        }

        public NeedNodeException(Node errorNode)
            : base(errorNode)
        {
        }
    }
}
