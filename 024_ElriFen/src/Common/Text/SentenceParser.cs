/*
 * Splits text on delimiter characters and can treat quoted spans and bracketed groups as opaque.
 * The two Find overloads scan forward for a target. On a quote they hand off to QuotationParser to
 * jump past the closing quote. On an opening brace they call the single-target Find recursively
 * for its closer, so nested groups work. ParseParameters calls Find repeatedly from the end of the
 * previous piece, trims each piece and collects them. Quotes, braces and escapes stay inside the
 * returned pieces.
 */
using System.Collections.Generic;

namespace ElriFen.Common.Text
{
    public class SentenceParser
    {
        /// <summary>
        /// Each character here both opens and closes its own quoted span.
        /// </summary>
        private char[] quotations = new char[] { '\"', '\'' };

        private char escape = '\\';

        /// <summary>
        /// Read as pairs: an opener at each even index, with its closer right after it.
        /// </summary>
        private char[] braces = new char[] { '(', ')', '[', ']', '{', '}' };

        public SentenceParser(char[] quotations, char escape, char[] braces)
        {
            this.quotations = quotations;
            this.escape = escape;
            this.braces = braces;
        }

        public SentenceParser(){}

        /// <summary>
        /// Returns the index of the first character from targets at or after start, or -1. Targets
        /// are matched before anything is skipped, so a target that is also a quote or brace is
        /// found at once. Unlike the single-target overload, an escape outside quotes is not
        /// skipped here.
        /// </summary>
        public int Find(string text, char[] targets, int start, bool ignoreQuotation, bool ignoreBraces)
        {
            int length = text.Length;
            for (int index = start; index < length; ++index)
            {
                char currentChar = text[index];
                foreach (char targetC in targets)
                {
                    if (currentChar == targetC)
                        return index;
                }

                if (ignoreQuotation)
                {
                    foreach (char quotation in quotations)
                    {
                        if (currentChar == quotation)
                        {
                            QuotationParser quotationParser = new QuotationParser(quotation, escape);
                            // Jumps to the closing quote, and the for loop's increment resumes
                            // just after it. An unclosed quote ends the whole search with -1.
                            index = quotationParser.FindQuotation(text, index + 1);
                            if (index != -1)
                                break;
                            else
                                return -1;
                        }
                    }
                }

                if (ignoreBraces)
                {
                    for (int braceIndex = 0; braceIndex < braces.Length; ++braceIndex)
                    {                         
                        if (braceIndex % 2 == 0)
                        {
                            if (currentChar == braces[braceIndex])
                            {
                                // The closer is searched with the single-target overload, which
                                // also skips escapes and nested groups inside the brackets.
                                index = Find(text, braces[braceIndex + 1], index + 1, ignoreQuotation, ignoreBraces);
                                if (index != -1)
                                    break;
                                else
                                    return -1;
                            }
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same scan for one target, except that an escape character also skips the character after
        /// it. Brace matching uses this recursively. For (a(b)c) searched for ) from 1, the inner (
        /// at 2 recurses and finds ) at 4; scanning then resumes at 5 and returns 6.
        /// </summary>
        public int Find(string text, char target, int start, bool ignoreQuotation, bool ignoreBraces)
        {
            int length = text.Length;
            for (int index = start; index < length; ++index)
            {
                char currentChar = text[index];
                if (currentChar == target)
                    return index;

                if (currentChar == escape)
                {
                    index++;
                }
                else 
                {
                    if (ignoreQuotation)
                    {
                        foreach (char quotation in quotations)
                        {
                            if (currentChar == quotation)
                            {
                                QuotationParser quotationParser = new QuotationParser(quotation, escape);
                                index = quotationParser.FindQuotation(text, index + 1);
                                if (index != -1)
                                    break;
                                else
                                    return -1;
                            }
                        }
                    }

                    if (ignoreBraces)
                    {
                        for (int braceIndex = 0; braceIndex < braces.Length; ++braceIndex)
                        {
                            if (braceIndex % 2 == 0)
                            {
                                if (currentChar == braces[braceIndex])
                                {
                                    index = Find(text, braces[braceIndex + 1], index + 1, ignoreQuotation, ignoreBraces);
                                    if (index != -1)
                                        break;
                                    else
                                        return -1;
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Cuts text at each delimiter Find reports and trims every piece. With ignoreEmptyEntry
        /// false, empty pieces are kept, so ,a gives an empty string and then a. A trailing
        /// delimiter gives no final empty piece, because the loop ends once start reaches the
        /// length. Empty text gives an empty array. For a, (b, c), 'd,e' with quotes and braces
        /// ignored, the result is a, (b, c) and 'd,e'.
        /// </summary>
        public string[] ParseParameters(string text, char delim, bool ignoreQuotation, bool ignoreBraces, bool ignoreEmptyEntry)
        {
            int start = 0;
            int length = text.Length;
            List<string> strs = new List<string>();
            while(start < length)
            {
                int index = Find(text, delim, start, ignoreQuotation, ignoreBraces);
                if (index >= 0)
                {
                    string str = text.Substring(start, index - start);
                    str = str.Trim();
                    if (!ignoreEmptyEntry || str != string.Empty)
                        strs.Add(str);

                    start = index + 1;
                }
                else 
                {
                    // Find returned -1, either because no delimiter is left or because an unclosed
                    // quote or brace stopped it. The rest of the text becomes the last piece.
                    string str = text.Substring(start);
                    str = str.Trim();
                    if (ignoreEmptyEntry)
                    {
                        if (str != string.Empty)
                            strs.Add(str);
                    }
                    else
                        strs.Add(str);

                    break;
                }

            }

            return strs.ToArray();
        }

        public string[] ParseParameters(string text, char delim, bool ignoreQuotation, bool ignoreBraces)
        {
            return ParseParameters(text, delim, ignoreQuotation, ignoreBraces, false);
        }

        /// <summary>
        /// Same splitting on any of several delimiters, using the multi-target Find, so an escape
        /// outside quotes does not hide a delimiter.
        /// </summary>
        public string[] ParseParameters(string text, char[] delims, bool ignoreQuotation, bool ignoreBraces, bool ignoreEmptyEntry)
        {
            int start = 0;
            int length = text.Length;
            List<string> strs = new List<string>();
            while (start < length)
            {
                int index = Find(text, delims, start, ignoreQuotation, ignoreBraces);
                if (index >= 0)
                {
                    string str = text.Substring(start, index - start);
                    str = str.Trim();
                    if (!ignoreEmptyEntry || str != string.Empty)
                        strs.Add(str);

                    start = index + 1;
                }
                else
                {
                    string str = text.Substring(start);
                    str = str.Trim();
                    if (ignoreEmptyEntry)
                    {
                        if (str != string.Empty)
                            strs.Add(str);
                    }
                    else
                        strs.Add(str);

                    break;
                }

            }

            return strs.ToArray();
        }

        public string[] ParseParameters(string text, char[] delims, bool ignoreQuotation, bool ignoreBraces)
        {
            return ParseParameters(text, delims, ignoreQuotation, ignoreBraces, false);
        }
    }
}
