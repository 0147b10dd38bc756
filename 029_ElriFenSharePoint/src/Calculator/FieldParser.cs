using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.SharePoint.ConditionParser.Parsers
{
    /// <summary>
    /// The columns of an item in a condition, written [Column], or [Prefix.Column] when a prefix (an escaped
    /// list title) is given.
    /// </summary>
    public class FieldParser : FieldNodeParser
    {
        public FieldParser(SPListItem item, string prefix)
            : base(item, new ColumnPickerItemFormater(prefix, new KeyWords(new string[0], SPConstantParser.GetDefaultNodeNames().ToArray())))
        {
            Prefix = prefix;
        }

        /// <summary>
        /// The prefix as given, before the formatter encloses it.
        /// </summary>
        public string Prefix { get; private set; }
    }
}
