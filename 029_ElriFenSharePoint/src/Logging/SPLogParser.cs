/*
 * Reads a tab-separated SharePoint ULS log into a DataTable of nine string columns. Rows whose
 * area or category don't start with a given prefix can be dropped, and continuation lines can be
 * folded into the entry before them. The three properties are read on every line, so they must be
 * set before ReadDataTable is called. An error on a single line is traced and that line skipped,
 * while a failure outside the per-line handler makes ReadDataTable return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

namespace ElriFen.SharePoint.Logging
{
    /// <summary>
    /// Parses the SharePoint ULS log file into a DataTable.
    /// </summary>
    public class SPLogParser
    {
        #region Members

        /// <summary>
        /// These are prefix filters. A null or empty value lets every row through; otherwise a row
        /// is kept only when its Area or Category starts with the value, using a case-sensitive,
        /// culture-sensitive StartsWith.
        /// </summary>
        public string FilterArea { get; set; }
        public string FilterCategory { get; set; }
        public bool MergeMultiLine { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor of <c>SPLogParser</c>.
        /// </summary>
        public SPLogParser()
        { }

        /// <summary>
        /// Constructor of <c>SPLogParser</c>.
        /// </summary>
        /// <param name="mergeMultiLine">Whether continued log lines are merged into the previous entry.</param>
        /// <param name="filterArea">Log area filter.</param>
        /// <param name="filterCategory">Log category filter.</param>
        public SPLogParser(bool mergeMultiLine, string filterArea, string filterCategory)
        {
            this.MergeMultiLine = mergeMultiLine;
            this.FilterArea = filterArea;
            this.FilterCategory = filterCategory;
        }

        #endregion

        #region API methods

        /// <summary>
        /// Read SharePoint ULS log file to DataTable object.
        /// </summary>
        /// <param name="fileName">The file name of ULS log file to parse.</param>
        /// <returns>DataTable which contains ULS log entries.</returns>
        public DataTable ReadDataTable(string fileName)
        {
            try
            {
                DataTable table = new DataTable("LogData");
                table.Columns.Add("Timestamp", typeof(string));
                table.Columns.Add("Process", typeof(string));
                table.Columns.Add("TID", typeof(string));
                table.Columns.Add("Area", typeof(string));
                table.Columns.Add("Category", typeof(string));
                table.Columns.Add("EventID", typeof(string));
                table.Columns.Add("Level", typeof(string));
                table.Columns.Add("Message", typeof(string));
                table.Columns.Add("Correlation", typeof(string));

                // FileShare.ReadWrite lets the log be opened while another process still has it
                // open for writing.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader sr = new StreamReader(fs);
                // The first line is taken as the header and consumed so the loop starts at the
                // first entry. An empty file makes ReadLine return null, and the resulting
                // exception ends in the outer catch.
                string[] headers = sr.ReadLine().Split('\t');
                while (!sr.EndOfStream)
                {
                    string[] columns = sr.ReadLine().Split('\t');
                    // A line that doesn't split into exactly nine fields ends the whole read
                    // rather than being skipped, so no entries after it are returned.
                    if (columns.Length != 9)
                    {
                        break;
                    }

                    try
                    {
                        if (columns[0] != null && columns[0].Length > 0)
                        {
                            var newRow = table.NewRow();

                            newRow["Timestamp"] = columns[0];
                            newRow["Process"] = columns[1];
                            newRow["TID"] = columns[2];
                            newRow["Area"] = columns[3];
                            newRow["Category"] = columns[4];
                            newRow["EventID"] = columns[5];
                            newRow["Level"] = columns[6];
                            newRow["Message"] = columns[7];
                            newRow["Correlation"] = columns[8];

                            if (!string.IsNullOrEmpty(this.FilterArea))
                            {
                                if (!newRow["Area"].ToString().StartsWith(this.FilterArea))
                                {
                                    continue;
                                }
                            }

                            if (!string.IsNullOrEmpty(this.FilterCategory))
                            {
                                if (!newRow["Category"].ToString().StartsWith(this.FilterCategory))
                                {
                                    continue;
                                }
                            }

                            // The row is added before the merge check because the merge finds the
                            // previous entry at Count - 2, which points at it only once the new
                            // row is last.
                            table.Rows.Add(newRow);

                            // Continuation lines carry a timestamp ending in '*'. The previous
                            // kept row's message loses its trailing dots and gains this message
                            // minus its first three characters, so 'Failed to load...' plus
                            // '...the page' gives 'Failed to loadthe page'. The continuation row
                            // is then removed. If the previous entry was filtered out, the text
                            // joins the last row that was kept.
                            if (MergeMultiLine && newRow["Timestamp"].ToString().EndsWith("*"))
                            {
                                table.Rows[table.Rows.Count - 2]["Message"] = table.Rows[table.Rows.Count - 2]["Message"].ToString().TrimEnd('.') +
                                    newRow["Message"].ToString().Substring(3);
                                table.Rows.Remove(newRow);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceUtility.GetInstance("Common").WriteTrace(ex);
                    }
                }
                // Disposing the reader also closes the FileStream it wraps.
                if (sr != null) sr.Dispose();
                return table;
            }
            catch (Exception ex)
            {
                TraceUtility.GetInstance("Common").WriteTrace(ex);
                return null;
            }
        }

        #endregion
    }
}
