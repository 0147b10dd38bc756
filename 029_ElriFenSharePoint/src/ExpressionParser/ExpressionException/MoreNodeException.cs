/*
 * Thrown when a node carries extra child nodes, as FunctionNode.CheckNode does.
 */
namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class MoreNodeException : CalculationException
    {
        public MoreNodeException(Node errorNode)
            : base(errorNode)
        {
        }
    }
}
