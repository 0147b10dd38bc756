/*
 * Hands the KeyWords base two fixed sets: "Variable" as the only pre-node keyword, and the list,
 * web, item, date and initiator names as column keywords. The loop page and the condition activity
 * both build this set.
 */
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Workflow.Common
{
    public class WorkflowKeyWords : KeyWords
    {
        private static readonly string[] preNodeKeyWords = new string[] { "Variable" };

        private static readonly string[] columnKeyWords = new string[]{
                 "ListTitle","ListAbsoluteUrl","ListLink",
                 "WebTitle", "WebAbsoluteUrl", "WebLink",
                 "Today","Now","ItemDispUrl","ItemEditUrl","Initiator","ItemID","InitiatorDisplayName",
                 "WorkflowStartTime","WorkflowStartDate"
        };

        public WorkflowKeyWords()
            : base(preNodeKeyWords, columnKeyWords)
        {

        }
    }
}
