using System;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    /// <summary>
    /// Type not match Exception
    /// </summary>
    public class TypeNotMatchException : CalculationException
    {
        /// <summary>
        /// TypeNotMatch exception.
        /// </summary>
        /// <param name="message">Excepetion message.</param>
        public TypeNotMatchException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// TypeNotMatch exception. 
        /// </summary>
        /// <param name="errorNode">Error node.</param>
        public TypeNotMatchException(Node errorNode)
            : base(errorNode)
        {
        }
    }
}
