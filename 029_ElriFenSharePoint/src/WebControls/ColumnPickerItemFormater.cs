/*
 * Formats column picker entries into field-node text and reads them back. PickerItemFormater wraps
 * a value in FieldNode's start and end markers, optionally behind a prefix and a dot.
 * ColumnPickerItemFormater also escapes special characters, wraps column keywords in angle
 * brackets when there is no prefix, and stores its prefix escaped and in parentheses. IsCaptived
 * and GetOriginalText use one regex built from that prefix to recognise text of that shape and
 * recover the plain column name.
 */
using System;
using System.Text.RegularExpressions;
using ElriFen.SharePoint.ExpressionParser;


namespace ElriFen.SharePoint.WebControls
{
    public class PickerItemFormater
    {

        public PickerItemFormater(string nodePrefix)
        {
            NodePrefix = nodePrefix;
        }

        public PickerItemFormater(string nodePrefix, KeyWords keyWords)
        {
            NodePrefix = nodePrefix;
            KeyWords = keyWords;
        }

        /// <summary>
        /// Null is turned into empty on the first read of NodePrefix, so the prefix seen by
        /// callers, Equals and GetHashCode is never null.
        /// </summary>
        private string _nodePrefix;
        public virtual string FormatText(string text)
        {
            return text;
        }

        /// <summary>
        /// With prefix p and value v, the result is the start marker, p, a dot, v and the end
        /// marker. A null or empty value is returned unchanged, and no escaping happens at this
        /// level.
        /// </summary>
        public virtual string FormatValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(NodePrefix))
                {
                    return string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, value, FieldNode.FieldNodeEnd);
                }
                else
                {
                    return string.Format("{0}{1}.{2}{3}", FieldNode.FieldNodeStart, NodePrefix, value, FieldNode.FieldNodeEnd);
                }
            }

            return value;
        }

        public virtual bool IsCaptived(string text)
        {
            return false;
        }

        public virtual string GetOriginalText(string text)
        {
            return text;
        }

        public virtual string NodePrefix
        {
            get
            {
                if (_nodePrefix == null)
                {
                    _nodePrefix = string.Empty;
                }

                return _nodePrefix;
            }
            protected set
            {
                _nodePrefix = value;
            }
        }

        public virtual KeyWords KeyWords
        {
            get;
            protected set;
        }


        /// <summary>
        /// Only NodePrefix is compared, so two formatters with different KeyWords count as equal,
        /// as do a base formatter and a ColumnPickerItemFormater with the same prefix. GetHashCode
        /// follows the same rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is PickerItemFormater))
            {
                return false;
            }

            PickerItemFormater otherFormater = (PickerItemFormater)obj;
            return this.NodePrefix == otherFormater.NodePrefix;
        }

        public override int GetHashCode()
        {
            return this.NodePrefix.GetHashCode();
        }
    }
    public class ColumnPickerItemFormater : PickerItemFormater
    {
        public ColumnPickerItemFormater(string nodePrefix, KeyWords projectkeyWords)
            : base(nodePrefix, projectkeyWords)
        {

            // Prefix a.b is escaped to a\.b and then parenthesised to (a\.b). An empty prefix
            // stays empty, so values get no prefix at all.
            if (!string.IsNullOrEmpty(NodePrefix))
            {
                NodePrefix = SetOriginalPrefix(KeyWords.SpecialCharsEncode(NodePrefix));
            }
        }


        /// <summary>
        /// After the optional prefix, the rest of the text must hold either no dot or exactly one
        /// dot preceded by a backslash. Title and a\.b match; a.b and a\.b\.c do not. The {0} slot
        /// is filled by GetRegex.
        /// </summary>
        private const string _formatTemp = @"^{0}[^\.]*(?<=\\)\.[^\.]*$|^{0}[^\.]*$";

        /// <summary>
        /// Builds display text only: the text is joined to the stored prefix unescaped, e.g.
        /// (p).Title.
        /// </summary>
        public override string FormatText(string text)
        {

            if (string.IsNullOrEmpty(NodePrefix))
            {
                return base.FormatText(text);
            }

            return string.Format("{0}.{1}", NodePrefix, text);
        }

        public override string FormatValue(string value)
        {


            if (!string.IsNullOrEmpty(value))
            {
                // Escaping runs before keyword wrapping so the brackets added for a keyword are
                // not doubled. Keyword Today with no prefix gives the start marker, <Today> and
                // the end marker, while a.b under prefix (p) gives (p).a\.b inside the markers.
                value = KeyWords.SpecialCharsEncode(value);
                if (string.IsNullOrEmpty(NodePrefix) && KeyWords != null)
                {
                    value = KeyWords.ColumnKeyWordsEncode(value);
                }

                if (string.IsNullOrEmpty(NodePrefix))
                {

                    return string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, value, FieldNode.FieldNodeEnd);
                }
                else
                {

                    return string.Format("{0}{1}.{2}{3}", FieldNode.FieldNodeStart, NodePrefix, value, FieldNode.FieldNodeEnd);
                }
            }

            return value;
        }

        /// <summary>
        /// An exact column keyword is never claimed, even though it would match the regex. KeyWords
        /// must be set for this call.
        /// </summary>
        public override bool IsCaptived(string text)
        {
            if (KeyWords.IsColumnKeyWord(text))
            {
                return false;
            }

            return Regex.IsMatch(text, GetRegex());
        }


        public override string GetOriginalText(string text)
        {

            // No match yields an empty string rather than null. The anchors make the whole match
            // the whole text; with no prefix, <Today> is unwrapped to Today before escapes are
            // removed.
            Match match = Regex.Match(text, GetRegex());
            if (match.Success)
            {
                string value = match.Groups[0].Value;

                if (!string.IsNullOrEmpty(NodePrefix))
                {
                    // Strips the matched prefix plus one character for the separating dot, then
                    // decodes the rest. For prefix "(a)" and match "(a).b\.c", 4 characters go and
                    // "b.c" is returned.
                    value = KeyWords.SpecialCharsDeCode(value.Remove(0, match.Groups["prefix"].Length + 1));
                }
                else if (string.IsNullOrEmpty(NodePrefix) && KeyWords != null)
                {
                    value = KeyWords.SpecialCharsDeCode(KeyWords.ColumnKeyWordsDecode(value));
                }

                return value;
            }

            return string.Empty;

        }

        private string GetRegex()
        {
            // The prefix matches as stored, as FormatText writes it, or decoded once, as a list
            // tag's prefix reads in the text (the tag keeps it escaped, so a formatter built from
            // it escapes it twice). An empty prefix adds nothing, not even the dot.
            return string.Format(_formatTemp, string.IsNullOrEmpty(NodePrefix) ? "" : "(?<prefix>" + Regex.Escape(NodePrefix) + "|" + Regex.Escape(KeyWords.SpecialCharsDeCode(NodePrefix)) + @")\.");

        }

        /// <summary>
        /// Strips every leading ( and every trailing ), so ((a)) becomes a. Escapes inside are left
        /// as they are.
        /// </summary>
        public static string GetOriginalPrefix(string prefixText)
        {
            if (!string.IsNullOrEmpty(prefixText))
            {
                var trimStart = prefixText.TrimStart(new char[] { '(' });
                return trimStart.TrimEnd(new char[] { ')' });
            }

            return prefixText;
        }

        /// <summary>
        /// Adds a parenthesis only on a side that lacks one: a becomes (a), (a becomes (a), and (a)
        /// stays unchanged.
        /// </summary>
        public static string SetOriginalPrefix(string prefixText)
        {
            if (!string.IsNullOrEmpty(prefixText))
            {
                if (prefixText.IndexOf("(") != 0)
                {
                    prefixText = string.Format("({0}", prefixText);
                }

                if (prefixText.LastIndexOf(")") != prefixText.Length - 1)
                {
                    prefixText = string.Format("{0})", prefixText);
                }

                return prefixText;
            }

            return prefixText;
        }

    }
}
