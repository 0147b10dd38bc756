namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
	/// <summary>
	/// This exception indicates that it could not calculate this node.
	/// This exception is more serious than those who extend the NoneSystemCalcluationException
	/// </summary>
	public class UnableCalculateException : CalculationException
	{
		/// <summary>
		/// Constructor with error node.
		/// </summary>
		/// <param name="errorNode">The node that with the error occured.</param>
		public UnableCalculateException(Node errorNode)
			: base(errorNode)
		{
		}
	}
}
