namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    /// <summary>
    /// This exception tells that the node has no parameter.
    /// </summary>
    public class ParameterEmptyException : CalculationException
    {
        /// <summary>
        /// Constructor with error message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ParameterEmptyException(string message)
            : base(message)
        {
        }


        /// <summary>
        /// Constructor with error node.
        /// </summary>
        /// <param name="errorNode">The node that with the error occured.</param>
        public ParameterEmptyException(Node errorNode)
            : base(errorNode)
        {
        }
    }
}
