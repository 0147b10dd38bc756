using System;

namespace ElriFen.SharePoint.ConditionParser
{
    /// <summary>
    /// Why a condition does not parse: the expression parser's error (one of
    /// ElriFen.SharePoint.ExpressionParser.ExpressionException's exceptions) and its message.
    /// </summary>
    public class SyntaxError
    {
        public SyntaxError(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }

        public string Message
        {
            get { return Error.Message; }
        }
    }
}
