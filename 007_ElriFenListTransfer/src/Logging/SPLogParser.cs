/*
 * Reads a tab-separated SharePoint trace log file into a DataTable of nine string columns. The
 * first line is taken as a header. Each later line becomes a row only if it splits into exactly
 * nine fields and has a timestamp. Optional Area and Category prefix filters drop rows before they
 * are added. When MergeMultiLine is set, a continuation row is folded into the previous row's
 * message. A failure on one row is traced and skipped, while a failure outside the row loop makes
 * the method return null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace ElriFen.ListTransfer.Logging
{
    public class SPLogParser
    {
        /// <summary>
        /// When non-empty, only rows whose Area starts with this text are kept.
        /// </summary>
        public string FilterArea { get; set; }

        /// <summary>
        /// When non-empty, only rows whose Category starts with this text are kept.
        /// </summary>
        public string FilterCategory { get; set; }

        /// <summary>
        /// When true, rows whose timestamp ends in '*' are merged into the row before them.
        /// </summary>
        public bool MergeMultiLine { get; set; }

        public SPLogParser() { }

        public SPLogParser(bool mergeMultiLine, string filterArea, string filterCategory)
        {
            this.MergeMultiLine = mergeMultiLine;
            this.FilterArea = filterArea;
            this.FilterCategory = filterCategory;
        }

        public DataTable ReadDataTable(string fileName)
        {
            try
            {
                // Must equal the number of columns added below, because each line's field count is
                // checked against it.
                const int COLUMN_COUNT = 9;
                DataTable dt = new DataTable("LogData");
                dt.Columns.Add("Timestamp", typeof(string)); //0
                dt.Columns.Add("Process", typeof(string));
                dt.Columns.Add("TID", typeof(string));
                dt.Columns.Add("Area", typeof(string));
                dt.Columns.Add("Category", typeof(string));
                dt.Columns.Add("EventID", typeof(string));
                dt.Columns.Add("Level", typeof(string));
                dt.Columns.Add("Message", typeof(string));
                dt.Columns.Add("Correlation", typeof(string)); //8

                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader rd = new StreamReader(fs);
                // The first line is consumed as the header, so the loop starts at data rows. An
                // empty file leaves line null, and the Split throws into the outer catch.
                string line = rd.ReadLine();
                //header
                string[] headerCol = line.Split('\t');
                while (!rd.EndOfStream)
                {
                    line = rd.ReadLine();
                    string[] col = line.Split('\t');
                    if (col.Length != COLUMN_COUNT)
                    {
                        // Reading stops at the first line with a different field count, so all
                        // rows after it are dropped.
                        break;
                    }
                    try {
                        if (col[0] != null && col[0].Length>0 )
                        {
                        DataRow dr = dt.NewRow();
                        dr["Timestamp"] = col[0];
                        dr["Process"] = col[1];
                        dr["TID"] = col[2];
                        dr["Area"] = col[3];
                        dr["Category"] = col[4];
                        dr["EventID"] = col[5];
                        dr["Level"] = col[6];
                        dr["Message"] = col[7];                         
                        dr["Correlation"] = col[8];
                        // we need to filter.
                        if (!string.IsNullOrEmpty(FilterArea) && !dr["Area"].ToString().StartsWith(FilterArea))
                        {
                            // Filters run before the row is added, so a filtered row is never
                            // merged into anything.
                            continue;
                        }
                        if (!string.IsNullOrEmpty(FilterCategory) && !dr["Category"].ToString().StartsWith(FilterCategory))
                        {
                            continue;
                        }
                        dt.Rows.Add(dr);

                        // we need to merge for multiline log.
                        if (MergeMultiLine && dr["Timestamp"].ToString().EndsWith("*"))
                        {
                            // For example, a previous message "Start..." and a continuation
                            // "...rest" become "Startrest": the trailing dots are trimmed, and the
                            // first three characters of the new message are dropped. The
                            // continuation row is then removed.
                            dt.Rows[dt.Rows.Count - 2]["Message"] = dt.Rows[dt.Rows.Count - 2]["Message"].ToString().TrimEnd('.') + dr["Message"].ToString().Substring(3);
                            dt.Rows.Remove(dr);
                        }
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceUtility.GetInstance("Common").WriteTrace(ex);
                    }
                }

                // Disposing the StreamReader also closes the FileStream beneath it.
                rd.Dispose();
                return dt;
            }
            catch (Exception ex)
            {
                TraceUtility.GetInstance("Common").WriteTrace(ex);
                // Callers must handle a null table on any failure that escapes the row loop.
                return null;
            }
        }
    }
}
