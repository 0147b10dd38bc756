/*
 * Keeps a fixed list of seven control IDs and answers whether a given ID is one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// SharePoint Web page contains some control without permission.
    /// This class present those controls' ID.
    /// </summary>
    public static class SpecialControlID
    {
        /// <summary>
        /// Each ID below is exposed through its own read-only property and also added to
        /// controlIDs.
        /// </summary>
        private static readonly string listToolBarTable = "toolBarTbl";
        private static readonly string editInGridMenuItem = "EditInGridButton";
        private static readonly string openWithAccessMenuItem = "ExportToDatabase";
        private static readonly string exportToSpreadsheetMenuItem = "ExportToSpreadsheet";
        private static readonly string viewRssFeedMenuItem = "ViewRSS";
        private static readonly string alertMeMenuItem = "SubscribeButton";
        private static readonly string openInExplorer = "OpenInExplorer";

        /// <summary>
        /// Filled once by the static constructor and only read after that.
        /// </summary>
        private static IList<string> controlIDs = new List<string>();

        public static string OpenWithAccessMenuItem
        {
            get { return SpecialControlID.openWithAccessMenuItem; }
        }

        public static string ViewRssFeedMenuItem
        {
            get { return SpecialControlID.viewRssFeedMenuItem; }
        }

        public static string AlertMeMenuItem
        {
            get { return SpecialControlID.alertMeMenuItem; }
        }

        public static string ListToolBarTable
        {
            get { return SpecialControlID.listToolBarTable; }
        }

        public static string EditInGridMenuItem
        {
            get { return SpecialControlID.editInGridMenuItem; }
        }

        public static string OpenInExplorer
        {
            get { return SpecialControlID.openInExplorer; }
        }

        public static string ExportToSpreadsheetMenuItem
        {
            get { return SpecialControlID.exportToSpreadsheetMenuItem; }
        }

        /// <summary>
        /// Runs before the first use of the class, after the static field initializers, so every
        /// property already returns its string when it is added here.
        /// </summary>
        static SpecialControlID()
        {
            controlIDs.Add(AlertMeMenuItem);
            controlIDs.Add(OpenWithAccessMenuItem);
            controlIDs.Add(ListToolBarTable);
            controlIDs.Add(EditInGridMenuItem);
            controlIDs.Add(ViewRssFeedMenuItem);
            controlIDs.Add(ExportToSpreadsheetMenuItem);
            controlIDs.Add(OpenInExplorer);
        }

        /// <summary>
        /// Check whether the controlID is SharePoint special control.
        /// </summary>
        /// <param name="controlID"></param>
        /// <returns>true is yes, false is no</returns>
        public static bool IsSpecialControlID(string controlID)
        {
            // Uses string equality, which is case-sensitive. For example, "ViewRSS" matches but
            // "viewrss" does not, and null returns false.
            return controlIDs.Contains(controlID);
        }
    }
}
