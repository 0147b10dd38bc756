/*
 * Represents an expression operand that names a field of another list, written as [(List).Field],
 * and converts between that text and a pair of list and field names. Text comes in through the
 * one-string constructor, which splits and unescapes it. It goes out through ToString or the
 * static EscapeFieldName, which escape and wrap the names. The node cannot be evaluated against an
 * item; its only output is a CAML FieldRef resolved in the external list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.Common.Text;

namespace ElriFen.SharePoint.ExpressionParser
{
    /// <summary>
    /// [(List A).Single Line of Text] 形式
    /// </summary>
    public class ExternalFieldNode : Node
    {
        private static readonly string NodeStart = "[(";
        private static readonly string Separator = ").";
        private static readonly string NodeEnd = "]";


        private string listName = string.Empty;

        private string fieldName = string.Empty;

        /// <summary>
        /// Reads the list part from the second character up to the first ")." and the field part
        /// from after it to the end; throws ArgumentException when that separator is missing.
        /// </summary>
        public ExternalFieldNode(string fullFieldName)
        {
            ParseListFieldName(fullFieldName);
        }

        public ExternalFieldNode(string listName, string fieldName)
        {
            this.listName = listName;
            this.fieldName = fieldName;
        }

        /// <summary>
        /// CalculateType and Calculate both always throw, so this node is usable only through
        /// MakeCamlQueryString.
        /// </summary>
        public override SPFieldType CalculateType(SPList list)
        {
            throw new ExpressionParser.ExpressionException.UnableCalculateException(this);
        }

        public override object Calculate(SPListItem item)
        {
            throw new ExpressionParser.ExpressionException.UnableCalculateException(this);
        }

        public override string MakeCamlQueryString(SPList externalList, SPList currentList, SPListItem currentItem)
        {
            //ExternalFieldNodeはListからしか参照しない。
            //つまり、List側がcurrentListとなるはず。
            //ただし置き換えは参照先のListで行う。
            //externalList側で列名からInternalNameを取得。
            SPField field = FieldUtility.GetRelatedField(externalList, fieldName);
            // The stored display name is resolved in externalList, and the FieldRef carries that
            // field's internal name, not the display name.
            return string.Format("<FieldRef Name='{0}' />", field.InternalName);
        }

        /// <summary>
        /// ListとFieldの名前をノード文字列のためにエスケープして返す。
        /// </summary>
        public static string EscapeFieldName(string listName, string fieldName)
        {
            string escapedListName = EscapeListFieldName(listName);
            string escapedFeildName = EscapeListFieldName(fieldName);

            return string.Format("{0}{1}{2}{3}{4}",
                NodeStart,
                escapedListName,
                Separator,
                escapedFeildName,
                NodeEnd);
        }

        /// <summary>
        /// リストやフィールドの表示名を式ノード用にエスケープします。
        /// </summary>
        private static string EscapeListFieldName(string listFieldName)
        {
            // Only backslash and double quote gain a preceding backslash. The '.', '[' and ']'
            // cases add nothing, so those characters, like all others, are copied once as they
            // are. Example: a"b\c becomes a\"b\\c.
            StringBuilder escapedText = new StringBuilder();

            for (int index = 0; index < listFieldName.Length; ++index)
            {
                char current = listFieldName[index];

                switch (current)
                {
                    case '.': break;
                    case '[': break;
                    case ']': break;
                    default:
                        if ((current == '\\') || (current == '\"'))
                        {
                            escapedText.Append('\\');
                        }
                        break;
                }
                escapedText.Append(current);
            }

            return escapedText.ToString();
        }

        private void ParseListFieldName(string listFieldName)
        {
            ElriFen.Common.Text.QuotationParser parser =
                new ElriFen.Common.Text.QuotationParser('\"', '\\');
            // Splits at the first ")." and also rejects it at index 0. For "(Sales).Amount" the
            // separator is at 6, so the list part is Substring(1, 5) = Sales and the field part
            // starts at 8, giving Amount. Each part then goes through RemoveEscape, using the same
            // quote and escape characters that EscapeListFieldName marks.
            if (listFieldName.IndexOf(").") > 0)
            {
                int separator = listFieldName.IndexOf(").");

                listName = parser.RemoveEscape(listFieldName.Substring(1, separator - 1));
                fieldName = parser.RemoveEscape(listFieldName.Substring(separator + 2));
            }
            else
            {
                throw new ArgumentException(string.Format("Invalid full field name : {0}", listFieldName));
            }
        }

        public static string GetListFieldNodeText(SPList list, SPField field)
        {
            return ExternalFieldNode.EscapeFieldName(list.Title, field.Title);
        }

        public override string ToString()
        {
            return ExternalFieldNode.EscapeFieldName(listName, fieldName);
        }
    }
}
