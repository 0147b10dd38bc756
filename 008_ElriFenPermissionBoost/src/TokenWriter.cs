/*
 * Packs strings into one string, putting "|t" between tokens and doubling any "|" inside a token.
 * GetTokens reverses this. Write adds a separator only when the buffer already holds text, and
 * Reset empties the buffer.
 */
using System;
using System.Collections;
using System.Text;

namespace ElriFen.PermissionBoost
{
    internal class TokenWriter
    {
        private readonly StringBuilder m_sb;

        public TokenWriter()
        {
            m_sb = new StringBuilder();
        }

        public TokenWriter(StringBuilder sb)
        {
            m_sb = sb;
            // A supplied builder is cleared first, so any text it held is discarded.
            Reset();
        }

        /// <summary>
        /// Example: "a||b|tc" splits into "a|b" and "c". An input that is null or empty gives an
        /// empty array.
        /// </summary>
        public static string[] GetTokens(string s)
        {
            // Watch out for string with no "|t"
            ArrayList arrList = new ArrayList();

            if (!string.IsNullOrEmpty(s))
            {
                // Starting at -2 makes the first token begin at index 0, because each token starts
                // two characters after the previous separator.
                int iPrevSep = -2;
                int i = 0;
                while (true)
                {

                    // consider separator occurrence (ex: when s has "|t"):
                    if (i < s.Length - 1)
                    {
                        if ((s[i] == '|') && (s[i + 1] == 't'))
                        {
                            arrList.Add(s.Substring(iPrevSep + 2, i - (iPrevSep + 2)).
                                Replace("||", "|"));
                            iPrevSep = i;
                            i++;
                        }
                        else if ((s[i] == '|') && (s[i + 1] == '|'))
                        {
                            // An escaped "||" moves past both characters, so in "||t" the 't' is
                            // not read as part of a separator.
                            i++;
                        }
                    }
                    else
                    {
                        // A trailing "|t" leaves nothing after it and adds no empty last token:
                        // "a|t" gives just "a".
                        if ((iPrevSep + 2) < s.Length)
                        {
                            arrList.Add(s.Substring(iPrevSep + 2, s.Length - (iPrevSep + 2)).
                                Replace("||", "|"));
                        }
                        break;
                    } // if "|t" at the end, just ignore.
                    i++;
                }

            }
            return (string[])arrList.ToArray(typeof(string));
        }

        public void Reset()
        {
            m_sb.Remove(0, m_sb.Length);
        }

        public override string ToString()
        {
            return m_sb.ToString();
        }

        public void Write(string s)
        {
            // Because the check uses the buffer length, writing an empty first token leaves the
            // buffer empty and adds no separator before the next token.
            if (m_sb.Length != 0)
                m_sb.Append("|t");

            if (s.IndexOf("|") < 0)
            {
                m_sb.Append(s);
            }
            else
            {
                // Every "|" is doubled, so "a|b" is stored as "a||b" and cannot be mistaken for a
                // "|t" separator.
                m_sb.Append(s.Replace("|", "||"));
            }
        }

        public int Length
        {
            get { return m_sb.Length; }
        }
    }
}
