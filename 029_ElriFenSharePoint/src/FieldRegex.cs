/*
 * Replaces [field] tokens in text with values from one list item. Pattern matches either ["..."]
 * or [...], with neither bracket preceded by a backslash. After replacement, every \[ and \] left
 * in the result becomes a plain bracket. ReplaceFieldsByParsers lets node parsers evaluate the
 * tokens. ReplaceFields writes display values, with an optional rich-text conversion for
 * multi-line fields, and RelacePlainFields writes plain values.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.SharePoint
{
    public class FieldRegex
    {
        /// <summary>
        /// The lazy (.|\n)+? lets a token span lines but end at the first unescaped closing
        /// bracket. A token needs at least one character inside, so an empty [] on its own is not
        /// matched.
        /// </summary>
        public static readonly string Pattern = "(?<!\\\\)\\[\"(.|\\n)+?(?<!\\\\)\"\\]|(?<!\\\\)\\[(.|\\n)+?(?<!\\\\)\\]";

        /// <summary>
        /// Applied by ReplaceFields to the display text of multi-line text fields when set.
        /// </summary>
        public delegate string ConvertRichText(string value);

        private SPListItem item;
        private ConvertRichText richTextConverter;

        public FieldRegex(SPListItem item)
        {
            this.item = item;
        }

        /// <summary>
        /// Null unless the parsers constructor was used; ReplaceFieldsByParsers needs it.
        /// </summary>
        private NodeParserCollection nodeParsers;

        /// <summary>
        /// Replaces the tokens through node parsers (see ReplaceFieldsByParsers).
        /// </summary>
        public FieldRegex(SPListItem item, NodeParserCollection nodeParsers)
            : this(item)
        {
            this.nodeParsers = nodeParsers;
        }

        /// <summary>
        /// Each [token] that one of the node parsers claims becomes the text of its value; other tokens stay
        /// as they are.
        /// </summary>
        public string ReplaceFieldsByParsers(string content)
        {
            Regex regex = new Regex(Pattern);
            string result = regex.Replace(content, delegate(Match match)
            {
                // A token no parser claims gives null and is kept as written; otherwise the node's
                // value is written with Convert.ToString.
                Node node = this.nodeParsers.CreateNode(GetFieldName(match.Value));
                if (node == null)
                {
                    return match.Value;
                }
                return Convert.ToString(node.Calculate(this.item));
            });
            // Escaped brackets become plain ones only after matching, so they never start or end a
            // token.
            result = result.Replace("\\[", "[");
            result = result.Replace("\\]", "]");
            return result;
        }

        public ConvertRichText RichTextConverter
        {
            get { return this.richTextConverter; }
            set { this.richTextConverter = value; }
        }

        public static bool MatchField(string text)
        {
            return Regex.IsMatch(text, Pattern);
        }

        /// <summary>
        /// Gets the name of the field. The text must be match field pattern.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string GetFieldName(string text)
        {
            if (MatchField(text))
            {
                // Drops the first and last character and trims, so "[ Title ]" gives "Title",
                // while ["Title"] keeps its quote marks. IsMatch finds a token anywhere in the
                // text, so the text should be exactly one token.
                return text.Substring(1, text.Length - 2).Trim();
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Replaces the fields.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public string ReplaceFields(string content)
        {
            Regex regex = new Regex(Pattern);
            string result = regex.Replace(content, ReplaceField);
            result = result.Replace("\\[", "[");
            result = result.Replace("\\]", "]");
            return result;
        }

        public string RelacePlainFields(string content)
        {
            Regex regex = new Regex(Pattern);
            string result = regex.Replace(content, ReplacePlainField);
            result = result.Replace("\\[", "[");
            result = result.Replace("\\]", "]");
            return result;
        }

        private string ReplaceField(Match match)
        {
            string fieldName = GetFieldName(match.Value);
            // Special fields are checked first. A name that is neither special nor a list field
            // yields an empty string, unlike ReplaceFieldsByParsers, which keeps unclaimed tokens.
            if (FieldUtility.IsSpecialField(fieldName))
            {
                return FieldUtility.GetSpecialFieldValue(this.item, fieldName);
            }
            else
            {
                SPField field = FieldUtility.GetRelatedField(this.item.ParentList, fieldName);
                if (field != null)
                {
                    object value = FieldUtility.GetRelatedValue(this.item, fieldName);
                    string surface = FieldUtility.GetDisplayValue(this.item, field, value);
                    if (field is SPFieldMultiLineText && this.richTextConverter != null)
                    {
                        return this.richTextConverter(surface);
                    }
                    else
                    {
                        return surface;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private string ReplacePlainField(Match match)
        {
            string fieldName = GetFieldName(match.Value);
            if (FieldUtility.IsSpecialField(fieldName))
            {
                return FieldUtility.GetSpecialFieldValue(item, fieldName);
            }
            else
            {
                SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
                if (field != null)
                {
                    object value = FieldUtility.GetRelatedValue(item, fieldName);
                    // Plain value from FieldUtility.GetPlainValue with the item's web; this path
                    // applies no rich-text conversion.
                    return FieldUtility.GetPlainValue(item.Web, field, value);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
