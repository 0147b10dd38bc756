namespace ElriFen.Core.Calculator.NodeParsers
{
    /// <summary>
    /// 029's node parser collection as the Calculator API makes it: without a web, which the analyzer's
    /// context then gives.
    /// </summary>
    public class NodeParserCollection : ElriFen.SharePoint.ExpressionParser.NodeParserCollection
    {
        public NodeParserCollection()
            : base(null)
        {
        }
    }
}
