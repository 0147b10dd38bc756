/*
 * Reads SharePoint diagnostic log files from the local log folder into one DataTable, and can send
 * such a table to the browser as a tab-separated download. ReadLog picks the files covering a time
 * span, parses them oldest first with SPLogParser and merges the results; ReadElriFenLog is the
 * same call fixed to the "ElriFen" area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.SharePoint.Administration;
using System.Data;
using ElriFen.SharePoint.Security;
using Microsoft.SharePoint;
using System.Web;

namespace ElriFen.ListTransfer.Logging
{
    public class ULSLogReader
    {
        #region Fields & Properties

        private static string LogPath
        {
            get
            {
                // The configured log location can contain environment variable tokens, which are
                // expanded so DirectoryInfo receives a real path.
                return Environment.ExpandEnvironmentVariables(SPDiagnosticsService.Local.LogLocation);
            }
        }

        #endregion

        #region Public Methods

        public static DataTable ReadElriFenLog(DateTime from, DateTime to)
        {
            return ReadLog(from, to, "ElriFen", null);
        }

        public static DataTable ReadLog(DateTime from, DateTime to, string filterArea, string filterCategory)
        {
            DataTable table = null;
            DateTime tmp;

            // Reversed bounds are swapped, so passing the two dates in either order selects the
            // same files.
            if (from >= to)
            {
                tmp = from;
                from = to;
                to = tmp;
            }

            // The scan and parsing run inside the delegate, which assigns the captured table; when
            // no file matches, table stays null and null is returned.
            SecurityUtility.RunWithProcessIdentity(delegate()
            {
                FileInfo[] fileListAll = GetAllLogFiles();
                List<FileInfo> fileList = new List<FileInfo>();
                FileInfo nextFileInfo = null;

                foreach (FileInfo fileInfo in fileListAll)
                {
                    // Files last written inside (from, to] are kept; of the files written after
                    // to, only the earliest is kept, since a file's last write time marks when it
                    // stopped growing and that file can still hold entries from before to.
                    if (fileInfo.LastWriteTime > from && fileInfo.LastWriteTime <= to)
                    {
                        fileList.Add(fileInfo);
                    }
                    else if (fileInfo.LastWriteTime > to && (nextFileInfo == null || fileInfo.LastWriteTime < nextFileInfo.LastWriteTime))
                    {
                        nextFileInfo = fileInfo;
                    }
                    else
                    {
                        //outside spand
                    }
                }

                if (nextFileInfo != null)
                {
                    fileList.Add(nextFileInfo);
                }

                var sortedFiles = fileList.OrderBy(f => f.LastWriteTime);

                SPLogParser spLogParser = new SPLogParser(false, filterArea, filterCategory);
                DataTable tmpTable = null;
                foreach (FileInfo fileInfo in sortedFiles)
                {
                    tmpTable = spLogParser.ReadDataTable(fileInfo.FullName);
                    if (table == null)
                    {
                        table = tmpTable;
                    }
                    else
                    {
                        table.Merge(tmpTable);
                    }
                }
            });
            return table;
        }

        private static FileInfo[] GetAllLogFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(LogPath);
            FileInfo[] fi = dir.GetFiles("*.log", SearchOption.TopDirectoryOnly);
            return fi;
        }

        public static void ExportToLogFile(HttpResponse response, DataTable table)
        {
            response.ContentEncoding = System.Text.Encoding.Default;
            response.Clear();
            foreach (DataColumn dc in table.Columns)
            {
                int length = 0;
                if (table.Rows.Count > 0)
                {
                    try
                    {
                        // Each header is padded to the length of the first row's value in its
                        // column; a failed read leaves the width at 0, so the caption is written
                        // unpadded.
                        length = table.Rows[0][dc].ToString().Length;
                    }
                    catch { }
                }
                string caption = FillColumnWithSpace(dc.Caption, length);
                response.Write(caption + "\t");
            }
            foreach (DataRow dr in table.Rows)
            {
                // Every row starts with a line break, so the header line ends with a tab and no
                // newline, and each value, the last included, is followed by a tab.
                response.Write(Environment.NewLine);
                foreach (DataColumn dc in table.Columns)
                {
                    string caption = dr[dc].ToString() + "\t";
                    response.Write(caption);
                }
            }
            response.ContentType = "text/plain";
            response.AppendHeader("Content-Disposition", "attachment; filename=logdata_" + DateTime.Now.Ticks + ".log");
            response.End();
        }

        private static string FillColumnWithSpace(string caption, int length)
        {
            // Widths over 60 fall back to 20: a first-row value of 80 characters pads a
            // 7-character caption to 20, a value of 12 pads it to 12, and captions already that
            // long are returned unchanged.
            length = length > 60 ? 20 : length;
            if (!string.IsNullOrEmpty(caption) && caption.Length < length)
            {
                StringBuilder sb = new StringBuilder(caption);
                for (int i = 0; i < length - caption.Length; i++)
                {
                    sb.Append(' ');
                }
                return sb.ToString();
            }

            return caption;
        }

        #endregion
    }
}
