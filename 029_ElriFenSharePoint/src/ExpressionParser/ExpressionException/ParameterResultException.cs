/*
 * Calculation error that can be built either from a message or from the node it concerns.
 */
using Microsoft.SharePoint;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    public class ParameterResultException : CalculationException
    {
        public ParameterResultException(string message)
            : base(message)
        {
        }

        public ParameterResultException(Node errorNode)
            : base(errorNode)
        {
        }
    }
}
