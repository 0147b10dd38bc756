/*
 * Turns a literal in formula text into a leaf node with a fixed value and SharePoint field type.
 * The constructor trims the text and parses it at once, so bad text throws from the constructor
 * and any built node already holds its value and type. Quoted text becomes Text, true or false
 * becomes Boolean, and text starting with a digit becomes Integer or, failing that, Number.
 * CalculateType and Calculate only check that the node has no children, then return what Parse
 * stored.
 */
using System;
using System.Globalization;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.Common.Text;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// Constant value expression node.
    /// </summary>
    public class ConstantNode : Node
    {
        /// <summary>
        /// String Quotation.
        /// </summary>
        public static readonly char QUOTATION = '\"';

        /// <summary>
        /// The ESCAPE character.
        /// </summary>
        public static readonly char ESCAPE = '\\';

        /// <summary>
        /// Trimmed formula text, kept as written with its quotes and escapes so ToString can return
        /// it.
        /// </summary>
        private string text;
        private SPFieldType valueType;
        private object value;

        /// <summary>
        /// Constant value expression node.
        /// </summary>
        /// <param name="text">Expression text</param>
        public ConstantNode(string text)
            : base()
        {
            // Trimming lets surrounding blanks through; a null text throws here, and an empty or
            // blank text makes text[0] in Parse throw IndexOutOfRangeException.
            this.text = text.Trim();
            Parse();
        }

        private void Parse()
        {
            if (text[0] == QUOTATION)
            {
                QuotationParser parser = new QuotationParser(QUOTATION, ESCAPE);

                // read string
                int end = parser.FindQuotation(text, 1);
                if (end > 0)
                {
                    // The value is the characters between the quotes, with escapes removed; for
                    // "abc" a closing index of 4 gives Substring(1, 3) = abc. Anything after the
                    // closing quote is not examined.
                    value = parser.RemoveEscape(text.Substring(1, end - 1));
                    valueType = SPFieldType.Text;
                }
                else
                {
                    throw new SymbolNotMatchException(QUOTATION.ToString());
                }
            }
            else if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                value = true;
                valueType = SPFieldType.Boolean;
            }
            else if (text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                value = false;
                valueType = SPFieldType.Boolean;
            }
            else if (Char.IsNumber(text[0]))
            {
                // Only text that starts with a digit gets here, so -1 or .5 end in
                // UnknownSymbolException rather than a number.
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Base 16 parsing accepts the 0x prefix: 0x1F gives 31, and 0xFFFFFFFF
                        // wraps to -1. Bad hex digits become UnknownSymbolException.
                        value = Convert.ToInt32(text, 16);
                    }
                    catch (Exception)
                    {
                        throw new UnknownSymbolException(text);
                    }
                    valueType = SPFieldType.Integer;
                }
                else
                {
                    try
                    {
                        // Whole numbers in Int32 range become Integer, so 12 gives 12. Text such
                        // as 1.5, or 3000000000 (too large), falls through to double.
                        value = Convert.ToInt32(text);
                        valueType = SPFieldType.Integer;
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // Invariant culture makes the dot the decimal separator, so 1.5 gives
                            // Number 1.5.
                            value = Convert.ToDouble(text, CultureInfo.InvariantCulture);
                            valueType = SPFieldType.Number;
                        }
                        catch (Exception)
                        {
                            throw new UnknownSymbolException(text);
                        }
                    }
                }
            }
            else
            {
                throw new UnknownSymbolException(text);
            }
        }

        /// <summary>
        /// Check this node.
        /// </summary>
        protected void CheckNode()
        {
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
        }

        /// <summary>
        /// Calculate expression node type.
        /// </summary>
        /// <param name="list">SharePoint list.</param>
        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            return this.valueType;
        }

        /// <summary>
        /// Calculate expression value.
        /// </summary>
        /// <param name="item">SharePoint item.</param>
        /// <returns>Calculation result.</returns>
        public override object Calculate(SPListItem item)
        {
            CheckNode();
            return value;
        }

        /// <summary>
        /// Expression text.
        /// </summary>
        public override string ToString()
        {
            return text;
        }
    }
}
