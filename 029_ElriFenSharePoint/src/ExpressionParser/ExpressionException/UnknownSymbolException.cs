namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
	/// <summary>
	/// This exception occurs when parsing the formula and a unknown symbol is found.
	/// </summary>
	public class UnknownSymbolException : CalculationException
	{
		/// <summary>
		/// Constructor with error message.
		/// </summary>
		/// <param name="message">Error message.</param>
		public UnknownSymbolException(string message)
			: base(message)
		{
		}
	}
}
