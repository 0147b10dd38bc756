/*
 * Collects the distinct values of one list column that begin with a given prefix, capped at a
 * requested count. The list is fixed at construction, and the public method hands off to
 * QueryItems. QueryItems pages through a recursive CAML BeginsWith query, merges and deduplicates
 * each page, then truncates and sorts the values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Portal.WebControls;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.AutoComplete.BL
{
    class ColumnsValueFilter
    {
        private SPList list;

        public ColumnsValueFilter(SPList list)
        {
            this.list = list;
        }

        public List<string> GetColumnValuesByList(string columnInternalName, string beginText, uint outPutCount)
        {
            return this.QueryItems(columnInternalName, beginText, outPutCount);
        }

        /// <summary>
        ///  通过查询，获取相应匹配的数据
        /// </summary>
        private List<string> QueryItems(string internalName, string beginText, uint outPutCount)
        {
            List<string> columnValues = new List<string>();
            // Both inputs are XML-escaped before being formatted into the CAML markup, so
            // characters such as < or & cannot break the query structure.
            string safeInternalName = SecurityElement.Escape(internalName);
            string safeBeginText = SecurityElement.Escape(beginText);
            SPQuery query = new SPQuery()
            {
                Query = string.Format("<Where><BeginsWith><FieldRef Name=\"{0}\" /><Value Type=\"Text\">{1}</Value></BeginsWith></Where>" +
                "<OrderBy Override=\"TRUE\"><FieldRef Name=\"ID\"/></OrderBy>", safeInternalName, safeBeginText),
                QueryThrottleMode = SPQueryThrottleOption.Override,
                ViewAttributes = "Scope=\"Recursive\"",
                ViewFields = string.Format("<FieldRef Name=\"{0}\" />", safeInternalName),
                RowLimit = 2000
            };

            SPListItemCollectionPosition position = null;
            DataTable dataSource = new DataTable();
            // Each pass fetches up to 2000 rows; GetDataTable sets position to the next page, or
            // null when none remain. Looping stops once enough distinct values exist or pages run
            // out.
            do
            {
                query.ListItemCollectionPosition = position;
                DataTable result = this.list.GetDataTable(query, SPListGetDataTableOptions.None, out position);
                if (result != null)
                {
                    dataSource.Merge(result);
                }

                if (dataSource.Columns.Count > 0)
                {
                    // Only the single view column is kept as distinct values; an empty table has
                    // no columns to name, hence the guard.
                    dataSource = dataSource.DefaultView.ToTable(true, dataSource.Columns[0].ColumnName);   // 去重代碼，須放在 IF 判斷語句中
                }
            } while (dataSource.Rows.Count < outPutCount && position != null);

            foreach (DataRow result in dataSource.Rows)
            {
                columnValues.Add(result[0].ToString());

                // The check follows Add, so an outPutCount of 0 still yields one value when any
                // match exists.
                if (columnValues.Count >= outPutCount)
                {
                    break;
                }
            }
            // Values are truncated in ID order before this alphabetical sort.
            columnValues.Sort();
            
            return columnValues;
        }
    }
}
