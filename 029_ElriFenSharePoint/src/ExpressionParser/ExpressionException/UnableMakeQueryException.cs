namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
	/// <summary>
	/// This exception indicates that it could not convert this node to a CAML query.
	/// </summary>
	public class UnableMakeQueryException : CalculationException
	{
		/// <summary>
		/// Constructor with error node.
		/// </summary>
		/// <param name="errorNode">The node that with the error occured.</param>
		public UnableMakeQueryException(Node errorNode)
			: base(errorNode)
		{
		}
	}
}
