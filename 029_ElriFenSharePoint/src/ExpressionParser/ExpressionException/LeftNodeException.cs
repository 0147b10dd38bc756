namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
	/// <summary>
	/// This exception indicates that it is a left node waiting for a right node.
	/// </summary>
	public class LeftNodeException : CalculationException
	{
		/// <summary>
		/// Constructor with error node.
		/// </summary>
		/// <param name="errorNode">The node that with the error occured.</param>
		public LeftNodeException(Node errorNode)
			: base(errorNode)
		{
		}
	}
}
