/*
 * Finds and unescapes quoted text for one quotation character and one escape character, both fixed
 * at construction. SentenceParser builds one for each quote it meets and calls FindQuotation to
 * jump to the closing quote.
 */
using System.Text;

namespace ElriFen.Common.Text
{
    public class QuotationParser
    {
        private char quotation = '\"';

        private char escape = '\\';

        public QuotationParser(char quotation, char escape)
        {
            this.quotation = quotation;
            this.escape = escape;
        }

        /// <summary>
        /// Returns the first unescaped quote at or after start, or -1. With a backslash escape,
        /// text a\"b" searched from 0 skips the escaped quote at 2 and returns 4.
        /// </summary>
        public int FindQuotation(string text, int start)
        {
            int length = text.Length;
            for (int index = start; index < length; ++index)
            {
                char targeting = text[index];
                if (targeting == quotation)
                    return index;

                if (targeting == escape)
                    index++;
            }

            return -1;
        }

        public string RemoveEscape(string text)
        {
            StringBuilder strBui = new StringBuilder();
            int length = text.Length;
            for (int index = 0; index < length; ++index)
            {
                char targeting = text[index];
                // Each escape is dropped and the character after it is kept as is, so a\"b becomes
                // a"b. A lone trailing escape is simply dropped.
                if (targeting == escape)
                {
                    index++;
                    if (index < length)
                        strBui.Append(text[index]);
                }
                else
                    strBui.Append(targeting);
            }

            return strBui.ToString();
        }
    }
}
