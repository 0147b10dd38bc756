using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// Tests a condition written as an expression ("[Amount] &gt; 5 &amp;&amp; [Variable.Done]")
    /// against the values its node parsers give.
    /// </summary>
    public class ConditionHandler
    {
        /// <summary>True when the expression is a yes/no expression that computes to true.</summary>
        public bool Test(string expression, NodeParserCollection nodeParsers)
        {
            Expression parsed = new Expression(expression, nodeParsers);
            if (parsed.CalculateType() != SPFieldType.Boolean)
            {
                throw new ArgumentException("The condition is not a yes/no expression: " + expression);
            }
            object value = parsed.Calculate();
            return value is bool && (bool)value;
        }

        /// <summary>
        /// Checks that the expression parses and is a yes/no expression; false with the reason in
        /// message otherwise.
        /// </summary>
        public bool Test(string expression, out string message, NodeParserCollection nodeParsers)
        {
            message = string.Empty;
            try
            {
                Expression parsed = new Expression(expression, nodeParsers);
                if (parsed.CalculateType() != SPFieldType.Boolean)
                {
                    message = "The condition is not a yes/no expression.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
