using System.Web.UI;
using ElriFen.SharePoint.ConditionParser;

namespace ElriFen.EnterpriseSolution.CVP.PermissionPart
{
    /// <summary>
    /// The syntax check of the condition dialog (ConditionPage.aspx): a page control (no output) whose SyntaxCheck handlers judge a condition;
    /// an AdvancedConditionEditor given it as its Manager tests its condition with them.
    /// </summary>
    public class ConditionManager : Control
    {
        public delegate SyntaxError SyntaxCheckHandler(SyntaxCheckEventArg e);

        public event SyntaxCheckHandler SyntaxCheck;

        /// <summary>The first error a handler finds in the condition, or null when it parses (or nothing checks it).</summary>
        public SyntaxError Check(string condition, bool isBasicCondition)
        {
            if (SyntaxCheck == null)
                return null;
            var e = new SyntaxCheckEventArg(condition, isBasicCondition);
            foreach (SyntaxCheckHandler handler in SyntaxCheck.GetInvocationList())
            {
                SyntaxError error = handler(e);
                if (error != null)
                    return error;
            }
            return null;
        }
    }
}
