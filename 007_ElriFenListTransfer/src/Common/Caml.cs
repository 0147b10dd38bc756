/*
 * Builds CAML query fragments as plain strings. Compare, Eq, Leq and Geq each produce one field
 * comparison element through ComparisonOperation. And and Or nest fragments through
 * BinaryRelationOperation, and Where wraps the finished fragment through RelationOperation.
 * Callers compose a query by passing one method's output into another, for example
 * Where(And(Eq(...), Geq(...))).
 */
using System;
using System.Text;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.Common
{
    /// <summary>
    /// Caml
    /// </summary>
    internal class Caml
    {
        #region public methods
        /// <summary>
        /// Where标签
        /// </summary>
        /// <param name="query"></param>
        /// <param name="queries"></param>
        /// <returns></returns>
        public static string Where(string query, params string[] queries)
        {
            // Where keeps every fragment, empty ones included, and concatenates them in order
            // inside a single Where element. Unlike And and Or, it does not skip null or empty
            // strings and does not nest.
            return RelationOperation("Where", query, queries);
        }

        /// <summary>
        /// and方法
        /// </summary>
        /// <param name="query1"></param>
        /// <param name="queries"></param>
        /// <returns></returns>
        public static string And(string query1, params string[] queries)
        {
            string relation = "And";
            // And nests rather than lists. And("A","B","C") gives <And><And>AB</And>C</And>,
            // because each non-empty extra query wraps everything built so far. Null or empty
            // extras are skipped, so And("A", "") returns "A" with no And element.
            return BinaryRelationOperation(relation, query1, queries);

        }

        /// <summary>
        /// or方法
        /// </summary>
        /// <param name="query1"></param>
        /// <param name="queries"></param>
        /// <returns></returns>
        public static string Or(string query1, params string[] queries)
        {
            string relation = "Or";
            // Or nests the same way as And but uses the Or element. Or(x) with no further queries
            // returns x unchanged.
            return BinaryRelationOperation(relation, query1, queries);

        }


        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="value">字段的比较值</param>
        /// <param name="comparision">比较操作</param>
        /// <param name="type">字段的比较值类型</param>
        /// <returns>Caml Query</returns>
        public static string Compare(string fieldName, string value, CamlComparision comparision, CamlDataType type)
        {
            // The enum member name itself becomes the operator element, so a member named Neq
            // gives a Neq element.
            string camlOperator = comparision.ToString();
            return ComparisonOperation(fieldName, value, type, camlOperator);
        }

        public static string Compare(string fieldName, DateTime date, CamlComparision comparision, CamlDataType type)
        {
            string camlOperator = comparision.ToString();
            // SPUtility turns the DateTime into ISO 8601 text before formatting. The Value Type
            // attribute still comes only from the type argument.
            string value = SPUtility.CreateISO8601DateTimeFromSystemDateTime(date);
            return ComparisonOperation(fieldName, value, type, camlOperator);
        }

        /// <summary>
        /// Eq
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string Eq(string fieldName, string value, CamlDataType type)
        {
            // Eq, Leq and Geq differ only in the fixed operator name they pass to
            // ComparisonOperation.
            string camlOperator = "Eq";
            return ComparisonOperation(fieldName, value, type, camlOperator);
        }

        /// <summary>
        /// Leq
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string Leq(string fieldName, string value, CamlDataType type)
        {
            string camlOperator = "Leq";
            return ComparisonOperation(fieldName, value, type, camlOperator);
        }

        /// <summary>
        /// Geq
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string Geq(string fieldName, string value, CamlDataType type)
        {
            string camlOperator = "Geq";
            return ComparisonOperation(fieldName, value, type, camlOperator);
        }
        #endregion

        #region helper methods
        /// <summary>
        /// 比较操作
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="camlOperator"></param>
        /// <returns></returns>
        private static string ComparisonOperation(string fieldName, string value, CamlDataType type, string camlOperator)
        {
            StringBuilder sb = new StringBuilder();
            // <Eq><FieldRef Name='Category' /> <Value Type='Text'>Other</Value></Eq>
            string p = "<{0}><FieldRef Name='{1}' /> <Value Type='{2}'>{3}</Value></{0}>";
            // The operator fills {0} in both the opening and closing tag, so the two always match.
            // type.ToString() supplies the enum member name for the Type attribute.
            sb.AppendFormat(p, camlOperator, fieldName, type.ToString(), value);
            return sb.ToString();
        }

        /// <summary>
        /// And/Or/Where,... 组合操作
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="query"></param>
        /// <param name="queries"></param>
        /// <returns></returns>
        private static string RelationOperation(string relation, string query, params string[] queries)
        {
            // Writes the opening tag, the first query, every element of queries in order, and then
            // the closing tag. queries is iterated without a null check.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}>", relation);
            sb.Append(query);
            foreach (var q in queries)
            {
                sb.Append(q);
            }
            sb.AppendFormat("</{0}>", relation);
            return sb.ToString();
        }

        /// <summary>
        /// 二元组合关系
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="query"></param>
        /// <param name="queries"></param>
        /// <returns></returns>
        private static string BinaryRelationOperation(string relation, string query, params string[] queries)
        {
            // Builds from the inside out. sb starts as query, and each non-empty q puts the start
            // tag at position 0 and appends q plus the end tag. Each element therefore holds
            // exactly two children, the earlier result and the new piece.
            string startTag = string.Format("<{0}>", relation);
            string endTag = string.Format("</{0}>", relation);
            bool isValid = false;
            StringBuilder sb = new StringBuilder();
            sb.Append(query);       // 将第一个参数添加到StringBuilder中
            // A null params array, as from And(x, null), is accepted and returns query unchanged.
            if (queries != null) 
            {
                foreach (var q in queries)
                {
                    if (!String.IsNullOrEmpty(q))      // 当q有效时，添加到StringBuilder中
                    {
                        isValid = !isValid;
                        sb.Insert(0, startTag);
                        sb.Append(q);
                        sb.Append(endTag);
                    }
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
