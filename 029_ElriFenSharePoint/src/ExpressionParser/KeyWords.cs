/*
 * Holds the text conventions of the expression syntax. Static helpers backslash-escape its special
 * characters and regex metacharacters, and reverse that escaping. An instance holds two keyword
 * lists: PreNodeKeyWords is checked as a set of prefixes, while ColumnKeyWords is matched whole
 * and marked by wrapping in angle brackets. ColumnPickerItemFormater escapes a column name first
 * and wraps keywords second, and when reading back it unwraps before it unescapes.
 */
using System;

namespace ElriFen.SharePoint.ExpressionParser
{
    public class KeyWords
    {
        /// <summary>
        /// Builds a new array on each read, so callers cannot alter the set; the backslash itself
        /// is not in it.
        /// </summary>
        public static string[] SpecialChars
        {
            get
            {
                return new string[] { "[", "]", @"""", "(", ")", "." };
            }
        }

        /// <summary>
        /// Each listed character gets a backslash, then angle brackets are doubled: a.b becomes
        /// a\.b and &lt;x&gt; becomes &lt;&lt;x&gt;&gt;. Null or empty text comes back as is.
        /// </summary>
        public static string SpecialCharsEncode(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {

                for (int i = 0; i < KeyWords.SpecialChars.Length; i++)
                {
                    text = text.Replace(KeyWords.SpecialChars[i], @"\" + KeyWords.SpecialChars[i]);
                }

                text = text.Replace("<", "<<");
                text = text.Replace(">", ">>");
            }

            return text;
        }

        /// <summary>
        /// Undoes SpecialCharsEncode in the same order, turning a\.b back into a.b and
        /// &lt;&lt;x&gt;&gt; back into &lt;x&gt;.
        /// </summary>
        public static string SpecialCharsDeCode(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                for (int i = 0; i < SpecialChars.Length; i++)
                {
                    text = text.Replace(@"\" + SpecialChars[i], SpecialChars[i]);
                }

                text = text.Replace("<<", "<");
                text = text.Replace(">>", ">");
            }

            return text;
        }


        public static string RegexEncode(string text)
        {
            // Backslash is replaced first. If it came later, the backslashes just added before (
            // or . would be escaped again, turning a.b into a\\.b instead of a\.b. Characters
            // outside these nine, such as ^ or |, pass through.
            char[] replaceChar = { '\\', '(', ')', '+', '?', '*', '.', '[', ']' };

            if (!string.IsNullOrEmpty(text))
            {
                for (int i = 0; i < replaceChar.Length; i++)
                {
                    text = text.Replace(replaceChar[i].ToString(), "\\" + replaceChar[i].ToString());
                }
            }
            return text;
        }

        public static string RegexDecode(string text)
        {
            char[] replaceChar = { '\\', '(', ')', '+', '?', '*', '.', '[', ']' };

            if (!string.IsNullOrEmpty(text))
            {
                for (int i = 0; i < replaceChar.Length; i++)
                {
                    text = text.Replace("\\" + replaceChar[i].ToString(), replaceChar[i].ToString());

                }
            }
            return text;
        }


        public KeyWords(string[] preNodeKeyWords, string[] columnKeyWords)
        {
            PreNodeKeyWords = preNodeKeyWords;
            ColumnKeyWords = columnKeyWords;
        }

        public virtual string[] PreNodeKeyWords
        {
            get;
            protected set;
        }

        /// <summary>
        /// True when text starts with any pre-node keyword, e.g. keyword Old and text OldTitle.
        /// Null or empty text, or no keyword list, gives false.
        /// </summary>
        public bool IsContainsPreNodeKeyWords(string text)
        {
            if (!String.IsNullOrEmpty(text) && PreNodeKeyWords != null)
            {
                for (int i = 0; i < PreNodeKeyWords.Length; i++)
                {
                    if (text.StartsWith(PreNodeKeyWords[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// This is a case-sensitive whole match, unlike the encode and decode methods below.
        /// ColumnKeyWords must not be null here, because foreach over null throws.
        /// </summary>
        public bool IsColumnKeyWord(string name)
        {
            foreach (string keyword in ColumnKeyWords)
            {
                if (name == keyword)
                {
                    return true;
                }
            }

            return false;
        }


        public virtual string[] ColumnKeyWords
        {
            get;
            protected set;
        }

        /// <summary>
        /// Case is ignored in the match but the caller's casing is kept: with keyword Today, the
        /// text today becomes &lt;today&gt;.
        /// </summary>
        public string ColumnKeyWordsEncode(string text)
        {
            if (!String.IsNullOrEmpty(text) && ColumnKeyWords != null)
            {
                for (int i = 0; i < ColumnKeyWords.Length; i++)
                {
                    if (string.Equals(text, ColumnKeyWords[i], StringComparison.CurrentCultureIgnoreCase))
                    {
                        return string.Format("<{0}>", text);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Returns the keyword's own casing, so &lt;today&gt; decodes to Today. Text that is not a
        /// wrapped keyword is returned unchanged.
        /// </summary>
        public string ColumnKeyWordsDecode(string text)
        {
            if (!String.IsNullOrEmpty(text) && ColumnKeyWords != null)
            {
                for (int i = 0; i < ColumnKeyWords.Length; i++)
                {
                    if (string.Equals(text, string.Format("<{0}>", ColumnKeyWords[i]), StringComparison.CurrentCultureIgnoreCase))
                    {
                        return ColumnKeyWords[i];
                    }
                }
            }
            return text;
        }


    }


}
