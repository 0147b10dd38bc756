/*
 * Leaf node of a parsed expression that stands for a [column] reference. Its type and value come
 * from an attached INodeParser when one is set; otherwise they come from the list field that
 * FieldUtility finds under the bracketed name. The static helpers fold SharePoint field types into
 * the smaller set the operators check, turn those types into display names, and decode
 * calculated-field values stored as prefix;#content. CalculateHistory reads an earlier value saved
 * in the item's property bag instead of the live field.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using SPFieldType = Microsoft.SharePoint.SPFieldType;
using SPList = Microsoft.SharePoint.SPList;
using SPListItem = Microsoft.SharePoint.SPListItem;

namespace ElriFen.SharePoint.ExpressionParser
{
    public class FieldNode:Node
    {
        /// <summary>
        /// Token delimiters; ToString and GetFieldNodeText wrap names in them.
        /// </summary>
        public static readonly char FieldNodeStart = '[';
        public static readonly char FieldNodeEnd = ']';
        /// <summary>
        /// Prefix of the property-bag key that CalculateHistory reads, followed by the field's
        /// internal name.
        /// </summary>
        public static readonly string HistoryPrefix = "_History_";
        /// <summary>
        /// Name as written between the brackets; also the NodeName and the lookup key passed to
        /// FieldUtility.
        /// </summary>
        private string fieldName;

        public FieldNode(string fieldName)
        {
            this.fieldName = fieldName;
            NodeName = fieldName;
        }

        /// <summary>
        /// A column made by a node parser, which then gives its type and value.
        /// </summary>
        public FieldNode(string fieldName, INodeParser parser, SPWeb currentWeb)
            : this(fieldName)
        {
            // With a parser set, CalculateType and Calculate hand this node to the parser and
            // never consult the list or item.
            Parser = parser;
            CurrentWeb = currentWeb;
        }

        /// <summary>
        /// Null means the column is looked up in the list.
        /// </summary>
        public INodeParser Parser { get; set; }

        public override string ToString()
        {
            // Writes the stored name unescaped, unlike GetFieldNodeText, which escapes the field
            // title.
            return string.Format("{0}{1}{2}", FieldNodeStart, this.fieldName, FieldNodeEnd);
        }

        /// <summary>
        /// Gets the type of the SPFieldType for the field. The SPFieldType is only for indicating type.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns></returns>
        public static SPFieldType GetFieldType(SPField field)
        {
            Microsoft.SharePoint.SPFieldType rootType = FieldUtility.GetFieldType(field);
            // Attachments, CrossProjectLink and Recurrence count as Boolean; Currency counts as
            // Number; Counter, MaxItems and ModStat count as Integer; Computed, GridChoice, Guid,
            // Threading and any unlisted type count as Text. Calculated returns its output type
            // unchanged, so the result can lie outside this set, for example Currency.
            switch (rootType)
            {
                case Microsoft.SharePoint.SPFieldType.Attachments:
                    return SPFieldType.Boolean;

                case Microsoft.SharePoint.SPFieldType.Boolean:
                    return SPFieldType.Boolean;

                case Microsoft.SharePoint.SPFieldType.Calculated:
                    SPFieldCalculated calcField = field as SPFieldCalculated;
                    return calcField.OutputType;

                case Microsoft.SharePoint.SPFieldType.Choice:
                    return SPFieldType.Choice;

                case Microsoft.SharePoint.SPFieldType.Computed:
                    return SPFieldType.Text;

                case Microsoft.SharePoint.SPFieldType.Counter:
                    return SPFieldType.Integer;

                case Microsoft.SharePoint.SPFieldType.CrossProjectLink:
                    return SPFieldType.Boolean;

                case Microsoft.SharePoint.SPFieldType.Currency:
                    return SPFieldType.Number;

                case Microsoft.SharePoint.SPFieldType.DateTime:
                    return SPFieldType.DateTime;

                case Microsoft.SharePoint.SPFieldType.GridChoice:
                    return SPFieldType.Text;

                case Microsoft.SharePoint.SPFieldType.Guid:
                    return SPFieldType.Text;

                case Microsoft.SharePoint.SPFieldType.Integer:
                    return SPFieldType.Integer;

                case Microsoft.SharePoint.SPFieldType.Lookup:
                    return SPFieldType.Lookup;

                case Microsoft.SharePoint.SPFieldType.MaxItems:
                    return SPFieldType.Integer;

                case Microsoft.SharePoint.SPFieldType.ModStat:
                    return SPFieldType.Integer;

                case Microsoft.SharePoint.SPFieldType.MultiChoice:
                    return SPFieldType.MultiChoice;

                case Microsoft.SharePoint.SPFieldType.Number:
                    return SPFieldType.Number;

                case Microsoft.SharePoint.SPFieldType.Recurrence:
                    return SPFieldType.Boolean;

                case Microsoft.SharePoint.SPFieldType.Text:
                    return SPFieldType.Text;

                case Microsoft.SharePoint.SPFieldType.Threading:
                    return SPFieldType.Text;

                case Microsoft.SharePoint.SPFieldType.URL:
                    return SPFieldType.URL;

                case Microsoft.SharePoint.SPFieldType.User:
                    return SPFieldType.User;

                case Microsoft.SharePoint.SPFieldType.Note:
                    return SPFieldType.Note;

                default:
                    return SPFieldType.Text;
            }
        }

        public static string GetFieldTypedDisplayName(SPList list, SPFieldType fieldType)
        {
            // Picks the name of a type definition in the parent web. Types without a case, such as
            // Note or Currency, fall back to "Text" and show the Text type's display name.
            string fieldTypeName = string.Empty;
            switch (fieldType)
            {
                case SPFieldType.Boolean:
                    fieldTypeName = "Boolean";
                    break;

                case SPFieldType.Integer:
                    fieldTypeName = "Integer";
                    break;

                case SPFieldType.Number:
                    fieldTypeName = "Number";
                    break;

                case SPFieldType.Text:
                    fieldTypeName = "Text";
                    break;

                case SPFieldType.URL:
                    fieldTypeName = "URL";
                    break;

                case SPFieldType.DateTime:
                    fieldTypeName = "DateTime";
                    break;

                case SPFieldType.Lookup:
                    fieldTypeName = "Lookup";
                    break;

                case SPFieldType.Choice:
                    fieldTypeName = "Choice";
                    break;

                case SPFieldType.MultiChoice:
                    fieldTypeName = "MultiChoice";
                    break;

                case SPFieldType.User:
                    fieldTypeName = "User";
                    break;

                default:
                    fieldTypeName = "Text";
                    break;
            }

            Microsoft.SharePoint.SPFieldTypeDefinition fieldTypeDefinition = list.ParentWeb.FieldTypeDefinitionCollection[fieldTypeName];
            return fieldTypeDefinition.TypeDisplayName;
        }

        public static string GetFieldTypeDisplayName(SPField field)
        {
            // Multi-line text keeps its own type display name instead of the one for Text.
            if (field is SPFieldMultiLineText)
            {
                return field.TypeDisplayName;
            }
            else
            {
                SPFieldType type = GetFieldType(field);
                // Any SPFieldChoice is shown as Choice, whatever GetFieldType returned for it.
                if (field is SPFieldChoice)
                {
                    type = SPFieldType.Choice;
                }
                return GetFieldTypedDisplayName(field.ParentList, type);
            }
        }

        public static string GetFieldNodeText(SPField field)
        {
            return string.Format("{0}{1}{2}", FieldNodeStart, FieldUtility.EscapeFieldName(field.Title), FieldNodeEnd);
        }

        /// <summary>
        /// A column reference is a leaf: any child node raises MoreNodeException.
        /// </summary>
        protected void CheckNode()
        {
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
        }

        public override SPFieldType CalculateType(SPList list)
        {
            CheckNode();
            // Parser first; without one, a name the list lacks raises FieldNotFoundException
            // carrying that name.
            if (Parser != null)
            {
                return Parser.CalculateType(this);
            }
            SPField field = FieldUtility.GetRelatedField(list, fieldName);
            if (field == null)
            {
                throw new FieldNotFoundException(this.fieldName);
            }
            return GetFieldType(field);
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (Parser != null)
            {
                return Parser.CalculateValue(this);
            }
            SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
            // Raw stored value. Calculated fields hold it as prefix;#content text, which
            // GetCalculatedValue decodes below into a number, date, Boolean or text.
            object value = FieldUtility.GetRelatedValue(item, fieldName);

            if (field.Type == Microsoft.SharePoint.SPFieldType.Calculated)
            {
                value = GetCalculatedValue(field as SPFieldCalculated, value);
            }
            else if (field.Type == SPFieldType.ModStat)
            {
                // ModStat values become their display text.
                value = field.GetFieldValueAsText(value);
            }

            if (value is DateTime)
            {
                // Dates, including those decoded from calculated fields, pass through
                // FieldUtility.GetWebLocalDateTime before being returned.
                value = FieldUtility.GetWebLocalDateTime(item, field, (DateTime)value);
            }

            return value;
        }

        public object CalculateHistory(SPListItem item)
        {
            if (LeftNode != null || RightNode != null)
            {
                throw new MoreNodeException(this);
            }
            SPField field = FieldUtility.GetRelatedField(item.ParentList, fieldName);
            // Reads the earlier value saved under the history key, not the live field value; a
            // missing key gives null.
            object value = item.Properties[HistoryPrefix + field.InternalName];
            if (field is SPFieldLookup || field is SPFieldUser || field is SPFieldMultiChoice)
            {
                // Lookup, user and multi-choice values become strings; Convert.ToString turns null
                // into an empty string.
                value = Convert.ToString(value);
            }
            return value;
        }

        public static object GetCalculatedValue(SPFieldCalculated field, object value)
        {
            // Example: "float;#12.5" with Number output splits at the first ;# into type "float"
            // and content "12.5", and returns 12.5 as a double. Text without ;# comes back
            // unchanged, and a null value becomes an empty string.
            string result = Convert.ToString(value);
            int index = result.IndexOf(";#");
            if (index >= 0)
            {
                string type = result.Substring(0, index);
                string content = result.Substring(index + 2);

                switch (field.OutputType)
                {
                    case SPFieldType.Number:

                        try
                        {
                            return Convert.ToDouble(content);
                        }
                        catch
                        {
                            return 0;
                        }

                    case SPFieldType.Currency:

                        try
                        {
                            return Convert.ToDouble(content);
                        }
                        catch
                        {
                            return 0;
                        }

                    case SPFieldType.DateTime:

                        try
                        {
                            // A date that fails to convert becomes DateTime.MinValue.
                            return Convert.ToDateTime(content);
                        }
                        catch
                        {
                            return DateTime.MinValue;
                        }

                    case SPFieldType.Boolean:

                        // With a boolean prefix the content is numeric: "boolean;#1" gives 1 and
                        // then true, and "boolean;#0" gives false. Other prefixes are parsed as
                        // "True" or "False"; anything else gives false.
                        if (type.Equals("boolean", StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                int boolValue = Convert.ToInt32(content);
                                return Convert.ToBoolean(boolValue);
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        else
                        {
                            try
                            {
                                return Convert.ToBoolean(content);
                            }
                            catch
                            {
                                return false;
                            }
                        }
                    default:
                        // Other output types, text among them, return the content after ;#.
                        return content;
                }
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// True for the three types whose values can hold several entries.
        /// </summary>
        public static bool FieldTypeIsMultiValues(SPFieldType type)
        {
            switch (type)
            {
                case SPFieldType.Lookup:
                case SPFieldType.User:
                case SPFieldType.MultiChoice:
                    return true;

                default:
                    return false;
            }
        }

        public override void TestMakeCamlQuery(Microsoft.SharePoint.SPList currentList, Microsoft.SharePoint.SPList externalList, bool containCurrentFields)
        {
            base.TestMakeCamlQuery(currentList, externalList, containCurrentFields);
            // After the base checks, a column reference is allowed in a query only when
            // current-list fields may be included; otherwise UnableMakeQueryException is raised.
            if (!containCurrentFields)
            {
                throw new UnableMakeQueryException(this);
            }
        }
    }
}
