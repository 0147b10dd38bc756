/*
 * Turns token text into its result for one list item by building a FieldRegex over the item and
 * the given parsers and returning its replacement of field references.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
namespace ElriFen.Workflow.Controls.Data
{
    /// <summary>
    /// Handling Token
    /// </summary>
    public class TokenHandler
    {
        #region Analyse Token
        public static string AnalyseToken(SPListItem item, string tokenContent, NodeParserCollection parsers)
        {
            FieldRegex fieldRegex = new FieldRegex(item, parsers);
            return fieldRegex.ReplaceFieldsByParsers(tokenContent);
        }
        #endregion
    }
}
