using System;

namespace ElriFen.SharePoint.ExpressionParser.ExpressionException
{
    /// <summary>
    /// This exception is for speedup processing. If a formula can determine a constant result, throw this exception
    /// Execute function must catch this exception and handle it.
    /// </summary>
    public class ConstantResultException : Exception
    {
        bool boolResult;
        public bool BoolResult
        {
            get { return boolResult; }
            set { boolResult = value; }
        }

        public ConstantResultException(string message) : base(message) { }

        /// <summary>
        /// Carries the constant result of a condition; the message is left at its default.
        /// </summary>
        public ConstantResultException(bool boolResult)
        {
            this.boolResult = boolResult;
        }
    }
}
