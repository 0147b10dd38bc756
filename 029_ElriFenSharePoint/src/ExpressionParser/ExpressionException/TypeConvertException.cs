namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
	/// <summary>
	/// This exception indicates that it was not possible to convert the type of a value in a expression.
	/// </summary>
	public class TypeConvertException : CalculationException
	{
		/// <summary>
		/// Constructor with error node.
		/// </summary>
		/// <param name="errorNode">The node that with the error occured.</param>
		public TypeConvertException(Node errorNode)
			: base(errorNode)
		{
		}
	}
}
