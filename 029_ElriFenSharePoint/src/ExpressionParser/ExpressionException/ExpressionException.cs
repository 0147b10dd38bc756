/*
 * Exceptions raised while an expression tree is typed or evaluated. The node-taking constructor
 * keeps the failing node and uses its ToString, such as an operator symbol, as the message.
 */
using System;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class CalculationException : System.Exception
    {
        private Node errorNode;

        public CalculationException(string message)
            : base(message)
        {
        }
        public CalculationException(Node errorNode)
            : base(errorNode.ToString())
        {
            this.errorNode = errorNode;
        }

        /// <summary>
        /// Null when the exception was built from a message only.
        /// </summary>
        public Node ErrorNode
        {
            get { return errorNode; }
        }
    }
    public class SymbolNotMatchException : CalculationException
    {
        public SymbolNotMatchException(string message)
            : base(message)
        {
        }
    }
}
