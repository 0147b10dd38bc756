/*
 * Adds the user's advanced filter conditions to a CAML query held as XML and joins them to any
 * condition already in its Where element. AppendAdditionalQuery is the only public entry point. It
 * first gets a target element from GetAddtionalContainer, which is either the Where element or a
 * new wrapper set beside the existing condition. CreateOperatorXml then turns each entered operand
 * from the FilterSetting into a CAML fragment, and the fragments are chained in pairs with And or
 * Or according to the configured match type. Each comparison takes its element name, Type
 * attribute and encoded value from GetSingleOperationStr, GetBinayOpCamlName, GetCamlAcceptType
 * and GetFormatCamlValue. After the XML is inserted, any wrapper left holding one child or none is
 * collapsed.
 */
using System;
using System.Globalization;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.AdvancedFilter.BL
{
    /// <summary>
    /// Holds only the setting and a culture, so one instance can serve several query nodes;
    /// AppendAdditionalQuery keeps no other state between calls.
    /// </summary>
    class FilterCamlMaker
    {
        /// <summary>
        /// Supplies the configured columns, the match type and the entered operands keyed by column
        /// internal name; it is read on each call and never changed here.
        /// </summary>
        readonly Model.FilterSetting setting;
        /// <summary>
        /// Invariant culture used both to print the relative-date bounds and to parse them back in
        /// GetFormatCamlValue, so the round trip does not depend on the thread's culture.
        /// </summary>
        private CultureInfo defaultCulture;
        public FilterCamlMaker(Model.FilterSetting setting)
        {
            this.setting = setting;
            defaultCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Rewrites the Where part of queryNode in place. Example: Where holds
        /// &lt;Eq&gt;X&lt;/Eq&gt;, the match type is Any and conditions A and B are entered. The
        /// container becomes an Or element and its inner XML is set to &lt;Or&gt;AB&lt;/Or&gt;. The
        /// collapse step below lifts that out, and Where ends as And(Eq X, Or(A, B)). The existing
        /// condition is always joined with And; the match type only joins the new conditions to one
        /// another.
        /// </summary>
        public void AppendAdditionalQuery(XmlNode queryNode)
        {
            XmlElement parentNode = GetAddtionalContainer(queryNode);

            // Worked out the same way as in GetAddtionalContainer, so the wrapper element and the
            // pairwise joins use the same And or Or.
            string type;
            if (setting.Configuration.MatchType == Model.MatchTypes.All)
                type = "And";
            else
                type = "Or";

            string addQuery = string.Empty;
            // Counts the fragments accepted so far: the first is taken as it is, and each later
            // one is wrapped together with the running query.
            int i = 0;
            foreach (string columnKey in setting.Values.Keys)
            {
                Model.Operand op = setting.Values[columnKey];
                // A key with no matching configured column is skipped; Find returns the first
                // column with that internal name.
                Model.ColumnSetting column = setting.Configuration.Columns.Find(s => s.InternalName == columnKey);
                if (column != null)
                {
                    // Relative-date operators pass without entered values because
                    // CreateOperatorXml computes their range; every other operator needs at least
                    // one value.
                    if (DoesOperatorContainsValue(op.Operator) || (op.Values.Count > 0))
                    {
                        string Method = CreateOperatorXml(column, op);
                        // An empty fragment adds nothing and does not advance i. This happens for
                        // a blank first value, an ignored Boolean or Attachments value, or Between
                        // with a blank bound.
                        if (!string.IsNullOrEmpty(Method))
                        {
                            if (i == 0)
                            {
                                addQuery = Method;
                            }
                            else
                            {
                                // CAML And and Or take two children, so conditions nest to the
                                // left: A, B, C under match All give <And><And>AB</And>C</And>.
                                addQuery = string.Format("<{0}>{1}{2}</{0}>", type, addQuery, Method);
                            }
                            i++;
                        }
                    }
                }
            }

            // Replaces whatever the container held; an empty addQuery leaves it with no children.
            parentNode.InnerXml = addQuery;

            // Runs only when the container is the new wrapper and not Where itself, since the
            // parent of Where is queryNode. addQuery is one element or empty, so the wrapper then
            // holds at most one child and is removed.
            if (parentNode.ChildNodes.Count <= 1 && !object.ReferenceEquals(parentNode.ParentNode, queryNode))
            {
                XmlNode lastNode = parentNode.ParentNode;
                XmlNode existingNode = parentNode.FirstChild;
                lastNode.RemoveChild(parentNode);
                if (existingNode != null)
                {
                    // The single fragment becomes the second child of the outer And, next to the
                    // original Where condition.
                    lastNode.AppendChild(existingNode);
                }
                else
                {
                    // With no new fragment, the outer And holds only the original condition. That
                    // condition is moved back under Where and the And is dropped, so the query
                    // ends as it was.
                    if (lastNode.ChildNodes.Count == 1)
                    {
                        XmlNode childNode = lastNode.FirstChild;
                        XmlNode parent = lastNode.ParentNode;
                        parent.RemoveChild(lastNode);
                        parent.AppendChild(childNode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the element whose content AppendAdditionalQuery replaces. For an empty Where
        /// this is Where itself. Otherwise the first child of Where is moved into a new And
        /// together with a fresh And or Or element, and that element is returned: for match Any,
        /// &lt;Where&gt;&lt;Eq/&gt;&lt;/Where&gt; becomes
        /// &lt;Where&gt;&lt;And&gt;&lt;Eq/&gt;&lt;Or/&gt;&lt;/And&gt;&lt;/Where&gt;.
        /// </summary>
        private XmlElement GetAddtionalContainer(XmlNode queryNode)
        {
            XmlNode whereNode = queryNode.SelectSingleNode("Where");
            if (whereNode == null)
            {
                // A newly created Where is placed as the first child of queryNode.
                whereNode = queryNode.OwnerDocument.CreateElement("Where");
                if (queryNode.ChildNodes.Count == 0)
                {
                    queryNode.AppendChild(whereNode);
                }
                else
                {
                    queryNode.InsertBefore(whereNode, queryNode.FirstChild);
                }
            }
            string type = string.Empty;
            if (setting.Configuration.MatchType == Model.MatchTypes.All)
                type = "And";
            else
                type = "Or";
            XmlElement parentNode = null;

            // A Where that was just created or was already empty takes the new conditions
            // directly, with no wrapper.
            if (whereNode.ChildNodes.Count == 0)
            {
                parentNode = whereNode as XmlElement;
            }
            else
            {
                XmlNode existingNode = whereNode.FirstChild;
                // The outer wrapper is And whatever the match type, so the existing condition must
                // still hold for a row to match.
                XmlElement newRootNode = whereNode.OwnerDocument.CreateElement("And");
                // The And is attached before the existing node is detached, and only the first
                // child of Where is moved into it.
                whereNode.AppendChild(newRootNode);
                whereNode.RemoveChild(existingNode);
                newRootNode.AppendChild(existingNode);

                parentNode = whereNode.OwnerDocument.CreateElement(type);
                newRootNode.AppendChild(parentNode);
            }
            return parentNode;
        }

        /// <summary>
        /// Returns one CAML fragment for the operand, or an empty string when there is nothing to
        /// filter on; operators outside the two case groups also yield an empty string.
        /// </summary>
        private string CreateOperatorXml(Model.ColumnSetting column, Model.Operand operand)
        {
            string query = string.Empty;
            switch (operand.Operator)
            {
                case Model.Operator.Equal:
                case Model.Operator.Nequal:
                case Model.Operator.GreatThan:
                case Model.Operator.LessThan:
                case Model.Operator.Contains:
                case Model.Operator.Begins:
                    // For Choice, MultiChoice and Computed columns with several values, one
                    // comparison per value is joined with Or, nested to the left: values a, b, c
                    // give <Or><Or>(a)(b)</Or>(c)</Or>. Blank values are not checked on this path.
                    if ((GetCamlAcceptType(column) == SPFieldType.Choice.ToString() || GetCamlAcceptType(column) == SPFieldType.MultiChoice.ToString() || GetCamlAcceptType(column) == SPFieldType.Computed.ToString()) && (operand.Values.Count > 1))
                    {
                        query = GetSingleOperationStr(column, operand.Operator, operand.Values[0]);
                        for (int i = 1; i < operand.Values.Count; i++)
                        {
                            query = string.Format("<Or>{0}{1}</Or>", query, GetSingleOperationStr(column, operand.Operator, operand.Values[i]));
                        }
                    }
                    else
                    {
                        // Every other case uses only the first value, and drops the condition when
                        // that value is blank or IsIgnoreCondition matches.
                        if (operand.Values.Count > 0 && !string.IsNullOrEmpty(operand.Values[0]) && !IsIgnoreCondition(column, operand))
                        {
                            query = GetSingleOperationStr(column, operand.Operator, operand.Values[0]);
                        }
                    }
                    break;
                case Model.Operator.Between:
                case Model.Operator.Last7Days:
                case Model.Operator.LastWeek:
                case Model.Operator.Last14Days:
                case Model.Operator.ThisMonth:
                case Model.Operator.Last30Days:
                case Model.Operator.LastMonth:
                    string from = string.Empty;
                    string to = string.Empty;
                    // Between reads the first two entered values as the lower and upper bound.
                    if (operand.Operator == Model.Operator.Between)
                    {
                        from = operand.Values[0];
                        to = operand.Values[1];
                    }
                    else
                        if (operand.Operator == Model.Operator.Last7Days)
                        {
                            // Six days back plus today gives seven days, running from midnight to
                            // 23:59:59 today. If today is the 10th, the range runs from the 4th at
                            // 00:00 to the 10th at 23:59:59.
                            from = DateTime.Today.AddDays(-6).ToString(defaultCulture);
                            to = DateTime.Today.AddDays(1).AddSeconds(-1).ToString(defaultCulture);
                        }
                        else
                            if (operand.Operator == Model.Operator.Last14Days)
                            {
                                // Same pattern with thirteen days back, which covers fourteen days
                                // including today.
                                from = DateTime.Today.AddDays(-13).ToString(defaultCulture);
                                to = DateTime.Today.AddDays(1).AddSeconds(-1).ToString(defaultCulture);
                            }
                            else
                                if (operand.Operator == Model.Operator.Last30Days)
                                {
                                    // Twenty-nine days back plus today covers thirty days.
                                    from = DateTime.Today.AddDays(-29).ToString(defaultCulture);
                                    to = DateTime.Today.AddDays(1).AddSeconds(-1).ToString(defaultCulture);
                                }
                                else
                                    if (operand.Operator == Model.Operator.ThisMonth)
                                    {
                                        // AddDays(1 - Day) lands on the first of the current
                                        // month; the end is one second before the first of the
                                        // next month.
                                        from = DateTime.Today.AddDays(1 - DateTime.Today.Day).ToString(defaultCulture);
                                        to = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(1).AddSeconds(-1).ToString(defaultCulture);
                                    }
                                    else
                                        if (operand.Operator == Model.Operator.LastMonth)
                                        {
                                            // Runs from the first of the previous month to one
                                            // second before the first of the current month.
                                            from = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1).ToString(defaultCulture);
                                            to = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddSeconds(-1).ToString(defaultCulture);
                                        }
                                        else
                                        {
                                            // Reached only for LastWeek. DayOfWeek counts Sunday
                                            // as 0, so on a Wednesday (3) the start is 10 days
                                            // back, on the Sunday of the week before. The end is
                                            // one second before this week's Sunday, which is
                                            // Saturday at 23:59:59.
                                            int daysSinceSunday = (int)DateTime.Today.DayOfWeek;
                                            from = DateTime.Today.AddDays(-daysSinceSunday - 7).ToString(defaultCulture);
                                            to = DateTime.Today.AddDays(-daysSinceSunday).AddSeconds(-1).ToString(defaultCulture);
                                        }
                    // Both bounds are required, so Between with a blank value produces no
                    // fragment.
                    if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to))
                    {
                        // Geq and Leq make both ends inclusive. The Type attribute comes from
                        // GetCamlAcceptType, but the values are formatted by the column's own
                        // type, so a DateTime column gets ISO 8601 bounds.
                        query = string.Format("<And><Geq><FieldRef Name='{0}'/><Value Type='{1}'>{2}</Value></Geq><Leq><FieldRef Name='{0}'/><Value Type='{1}'>{3}</Value></Leq></And>", column.InternalName, GetCamlAcceptType(column), GetFormatCamlValue(column.ColumnType, from), GetFormatCamlValue(column.ColumnType, to));
                    }
                    break;
            }

            return query;
        }
        /// <summary>
        /// Maps the six comparison operators to CAML element names. Any other operator returns an
        /// empty string, but CreateOperatorXml calls this only for those six.
        /// </summary>
        private string GetBinayOpCamlName(Model.Operator op)
        {
            string opName = string.Empty;

            switch (op)
            {
                case Model.Operator.Equal: opName = "Eq";
                    break;
                case Model.Operator.Nequal: opName = "Neq";
                    break;
                case Model.Operator.GreatThan: opName = "Gt";
                    break;
                case Model.Operator.LessThan: opName = "Lt";
                    break;
                case Model.Operator.Begins: opName = "BeginsWith";
                    break;
                case Model.Operator.Contains: opName = "Contains";
                    break;
            }

            return opName;
        }
        /// <summary>
        /// Turns the entered text into the form CAML expects for the column type. DateTime values
        /// are parsed with the invariant culture and written as ISO 8601; a string that does not
        /// parse makes DateTime.Parse throw.
        /// </summary>
        private string GetFormatCamlValue(string columnType, string value)
        {
            string Result = SPHttpUtility.HtmlEncode(value);
            if (columnType == "DateTime")
            {
                DateTime dateValue = DateTime.Parse(value, defaultCulture);
                Result = SPUtility.CreateISO8601DateTimeFromSystemDateTime(dateValue);
            }
            else if (columnType == "Integer" || columnType == "Count")
            {
                int intValue;
                // A value that does not parse leaves intValue at 0, so "abc" filters on 0.
                int.TryParse(value, out intValue);
                Result = intValue.ToString();
            }
            else if (columnType == "Number" || columnType == "Currency")
            {
                double numberValue;
                // The parse accepts only digits, a leading sign and a decimal point, so thousands
                // separators give 0.
                double.TryParse(Result, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, defaultCulture, out numberValue);
                // Printed with the invariant culture, so the decimal separator is a point.
                Result = numberValue.ToString(defaultCulture);
            }
            else if (!string.IsNullOrEmpty(value))
            {
                // Any other type is HTML-encoded so characters such as < and & do not break the
                // surrounding XML; an empty value keeps the result encoded at the top of the
                // method.
                Result = SPHttpUtility.HtmlEncode(value);
            }
            return Result;
        }

        /// <summary>
        /// Gives the CAML Type attribute: taxonomy fields and the _UIVersionString column are
        /// compared as Text, and every other column uses its stored column type.
        /// </summary>
        private string GetCamlAcceptType(Model.ColumnSetting column)
        {
            if (column.ColumnType == "TaxonomyFieldType" || column.InternalName == "_UIVersionString")
                return "Text";
            else
                return column.ColumnType;
        }
        /// <summary>
        /// Builds one comparison element. For example, Equal on a Text column Title with value abc
        /// gives &lt;Eq&gt;&lt;FieldRef Name='Title' /&gt;&lt;Value
        /// Type='Text'&gt;abc&lt;/Value&gt;&lt;/Eq&gt;.
        /// </summary>
        private string GetSingleOperationStr(Model.ColumnSetting column, Model.Operator op, string value)
        {
            return string.Format("<{0}><FieldRef Name='{1}' /><Value Type='{2}'>{3}</Value></{0}>", GetBinayOpCamlName(op), column.InternalName, GetCamlAcceptType(column), GetFormatCamlValue(column.ColumnType, value));
        }
        /// <summary>
        /// True only for Boolean and Attachments columns whose first value is the string "-1"; such
        /// a condition is left out of the query. Callers first check that Values has an element.
        /// </summary>
        private bool IsIgnoreCondition(Model.ColumnSetting column, Model.Operand operand)
        {
            bool Result = false;
            string OptType = GetCamlAcceptType(column);
            if (OptType == SPFieldType.Boolean.ToString() || OptType == SPFieldType.Attachments.ToString())
            {
                if (operand.Values[0] == "-1")
                    Result = true;
            }
            return Result;
        }
        /// <summary>
        /// True for the six relative-date operators, whose ranges are computed from today instead
        /// of taken from entered values.
        /// </summary>
        private bool DoesOperatorContainsValue(Model.Operator op)
        {
            return op == Model.Operator.Last7Days || op == Model.Operator.LastWeek
                || op == Model.Operator.Last14Days || op == Model.Operator.ThisMonth || op == Model.Operator.LastMonth || op == Model.Operator.Last30Days;
        }
    }
}
