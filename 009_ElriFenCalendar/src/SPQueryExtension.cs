/*
 * Merges a CAML Where clause into an SPQuery's Query text and returns the same query object so
 * calls can be chained. Only the Where block is taken from the expression. It either replaces the
 * query's existing Where block or, when reuseExistingWhere is set, is combined with that block
 * under an And.
 */
using Microsoft.SharePoint;
using System;
using System.Text.RegularExpressions;

namespace ElriFen.Calendar
{
    public static class SPQueryExtension
    {
        public static Microsoft.SharePoint.SPQuery Where(this Microsoft.SharePoint.SPQuery query, string expression, bool reuseExistingWhere)
        {
            // The pattern is greedy and uses the Singleline option, so a Where block spanning
            // several lines is matched as a whole.
            Regex regex = new Regex("\\<Where\\>.*\\</Where\\>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // A null, empty or Where-less expression leaves the query unchanged.
            if (string.IsNullOrEmpty(expression) || !regex.IsMatch(expression))
            {
                return query;
            }
            expression = regex.Match(expression).ToString();
            if (regex.IsMatch(query.Query ?? string.Empty))
            {
                string old = regex.Match(query.Query).ToString();
                string ecpression = expression;
                if (reuseExistingWhere)
                {
                    // Example: an existing condition A and a new condition B become And(A, B),
                    // which is then wrapped in a single Where block.
                    ecpression = string.Format("<And>{0}{1}</And>", old.Replace("<Where>", "").Replace("</Where>", ""), ecpression.Replace("<Where>", "").Replace("</Where>", ""));
                }
                query.Query = regex.Replace(query.Query, string.Format("<Where>{0}</Where>", ecpression));
                return query;
            }
            // With no existing Where block, the new one is appended; a null Query concatenates as
            // an empty string.
            query.Query = query.Query + string.Format("<Where>{0}</Where>", expression.ToString());
            return query;
        }
    }
}
