namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    /// <summary>
    /// The fields an expression reads from an external list do not match that list (caught by 008's ConditionControl).
    /// </summary>
    public class ExternalFieldNodeListNotMatchException : CalculationException
    {
        public ExternalFieldNodeListNotMatchException(string message)
            : base(message)
        {
        }
    }
}
