/*
 * Reads SharePoint ULS log files from the local diagnostics log location for a time range. Each
 * chosen file is parsed with SPLogParser under the given area and category filters. Rows outside
 * the range are removed, and the tables are merged oldest first. All file access runs through
 * SecurityUtility.RunWithProcessIdentity. A separate method writes a DataTable to an HTTP response
 * as a tab-separated text download.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.SharePoint.Administration;
using System.Data;
using Microsoft.SharePoint;
using System.Web;

namespace ElriFen.SharePoint.Logging
{
    /// <summary>
    /// Reader for SharePoint ULS log
    /// </summary>
    public class ULSLogReader
    {
        /// <summary>
        /// The configured location may contain %NAME% environment variables, and they are expanded
        /// before use.
        /// </summary>
        static string LogPath
        {
            get
            {
                return Environment.ExpandEnvironmentVariables(SPDiagnosticsService.Local.LogLocation);
            }
        }

        /// <summary>
        /// Filters on the "ElriFen" area and passes null as the category filter.
        /// </summary>
        public static DataTable ReadElriFenLog(DateTime from, DateTime to)
        {
            return ReadLog(from, to, "ElriFen", null);
        }

        public static DataTable ReadLog(DateTime from, DateTime to, string filterArea, string filterCategory)
        {
            // A reversed range is swapped, so callers may pass the bounds in either order.
            if (from >= to)
            {
                DateTime temp = from;
                from = to;
                to = temp;
            }

            DataTable resultTable = null;
            SecurityUtility.RunWithProcessIdentity(delegate()
            {
                FileInfo[] logFiles = GetAllLogFiles();

                List<FileInfo> parseFiles = new List<FileInfo>();
                FileInfo afterFileInfo = null;
                foreach (FileInfo fileInfo in logFiles)
                {
                    // A file is chosen when its last write falls in (from, to]. Of the files
                    // written after "to", only the earliest is added, since it may hold the end of
                    // the range. With a range of 10:00–11:00 and files last written at 09:30,
                    // 10:40, 11:20 and 12:00, the 10:40 and 11:20 files are parsed.
                    if (fileInfo.LastWriteTime > from && fileInfo.LastWriteTime <= to)
                    {
                        parseFiles.Add(fileInfo);
                    }
                    else if (fileInfo.LastWriteTime > to)
                    {
                        if (afterFileInfo == null || fileInfo.LastWriteTime < afterFileInfo.LastWriteTime)
                        {
                            afterFileInfo = fileInfo;
                        }
                    }
                }
                if (afterFileInfo != null)
                {
                    parseFiles.Add(afterFileInfo);
                }

                // Oldest file first, so the merged rows follow the order of the files.
                parseFiles.Sort(delegate(FileInfo a, FileInfo b)
                {
                    return DateTime.Compare(a.LastWriteTime, b.LastWriteTime);
                });

                SPLogParser logParser = new SPLogParser(false, filterArea, filterCategory);
                DataTable table = null;
                foreach (FileInfo fileInfo in parseFiles)
                {
                    table = logParser.ReadDataTable(fileInfo.FullName);
                    // Whole files are read, so the rows written before the start or after the end of
                    // the range are dropped.
                    if (table != null)
                    {
                        // Select() returns a separate array of rows, which lets rows be removed
                        // from the table during the loop. A row whose Timestamp fails to parse is
                        // kept.
                        foreach (DataRow row in table.Select())
                        {
                            DateTime time;
                            if (DateTime.TryParseExact(row["Timestamp"].ToString().TrimEnd('*'), "MM/dd/yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture, DateTimeStyles.None, out time) &&
                                (time < from || time > to))
                            {
                                table.Rows.Remove(row);
                            }
                        }
                    }

                    // The first table becomes the result and the rest merge into it; with no
                    // matching files the method returns null. A file that could not be read
                    // gives no table and is skipped.
                    if (resultTable == null)
                    {
                        resultTable = table;
                    }
                    else if (table != null)
                    {
                        resultTable.Merge(table);
                    }
                }
            });
            return resultTable;
        }

        static FileInfo[] GetAllLogFiles()
        {
            DirectoryInfo logDir = new DirectoryInfo(LogPath);
            return logDir.GetFiles("*.log", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Writes the column captions, then each row on a new line, with a tab after every cell.
        /// The response is cleared first. Response.End finishes the request, so code after this
        /// call in the request does not run.
        /// </summary>
        public static void ExportToLogFile(HttpResponse response, DataTable table)
        {
            response.ContentEncoding = Encoding.Default;
            response.Clear();
            int maxLength;
            string colCaption;
            foreach (DataColumn col in table.Columns)
            {
                maxLength = 0;
                if (table.Rows.Count > 0)
                {
                    try
                    {
                        // Column width comes from the first row's cell only. The width stays 0
                        // when there are no rows or reading the cell throws.
                        maxLength = table.Rows[0][col].ToString().Length;
                    }
                    catch { }
                }
                colCaption = FillColumnWithSpace(col.Caption, maxLength);
                response.Write(colCaption + "\t");
            }

            string cell;
            foreach (DataRow row in table.Rows)
            {
                response.Write(Environment.NewLine);
                foreach (DataColumn col in table.Columns)
                {
                    cell = row[col].ToString() + "\t";
                    response.Write(cell);
                }
            }

            response.ContentType = "text/plain";
            response.AppendHeader("Content-Disposition", "attachment; filename=logdata_" + DateTime.Now.Ticks + ".log");
            response.End();
        }

        static string FillColumnWithSpace(string caption, int length)
        {
            // Widths over 60 fall back to 20. A caption of "Area" with width 10 becomes "Area"
            // plus six spaces. A caption already at least as long as the width, or empty, is
            // returned unchanged.
            length = length > 60 ? 20 : length;
            if (!string.IsNullOrEmpty(caption) && caption.Length < length)
            {
                StringBuilder val = new StringBuilder(caption);
                for (int i = 0; i < length - caption.Length; i++)
                {
                    val.Append(' ');
                }
                return val.ToString();
            }
            return caption;
        }
    }
}
