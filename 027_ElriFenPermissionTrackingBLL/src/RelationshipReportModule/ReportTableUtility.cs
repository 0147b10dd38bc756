using System;
using System.Data;

using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    /// <summary>
    /// Builds and fills the fixed-schema table that the relationship report binds to. Column names
    /// here and in AddRow must match exactly, or row assignment throws.
    /// </summary>
    internal static class ReportTableUtility
    {
        /// <summary>
        ///     Create the report table.
        /// </summary>
        /// <returns>
        ///     A table including the following columns:
        ///     webId, listId, scopeType, scopeName, accountDisplayName, accountLoginName, accountType, permissionLevelId, 
        ///     permissionLevelName, givenVia, security, imageUrl, managePermissionUrl, path
        /// </returns>
        public static DataTable CreateReportTable()
        {
            // Column order is the order listed in the CreateReportTable summary; consumers reading
            // by index depend on it.
            DataTable reportTable = new DataTable();

            DataColumn webIdCol = new DataColumn("webId", typeof(Guid));
            reportTable.Columns.Add(webIdCol);

            DataColumn listIdCol = new DataColumn("listId", typeof(Guid));
            reportTable.Columns.Add(listIdCol);

            DataColumn scopeTypeCol = new DataColumn("scopeType", typeof(string));
            reportTable.Columns.Add(scopeTypeCol);

            DataColumn scopeNameCol = new DataColumn("scopeName", typeof(string));
            reportTable.Columns.Add(scopeNameCol);

            DataColumn accountDisplayNameCol = new DataColumn("accountDisplayName", typeof(string));
            reportTable.Columns.Add(accountDisplayNameCol);

            DataColumn accountLoginNameCol = new DataColumn("accountLoginName", typeof(string));
            reportTable.Columns.Add(accountLoginNameCol);

            DataColumn accountType = new DataColumn("accountType", typeof(string));
            reportTable.Columns.Add(accountType);

            // Typed as int, so AddRow must pass a number here, not the level name.
            DataColumn permissionLevelIdCol = new DataColumn("permissionLevelId", typeof(int));
            reportTable.Columns.Add(permissionLevelIdCol);

            DataColumn permissionLevelNameCol = new DataColumn("permissionLevelName", typeof(string));
            reportTable.Columns.Add(permissionLevelNameCol);

            DataColumn givenViaCol = new DataColumn("givenVia", typeof(string));
            reportTable.Columns.Add(givenViaCol);

            DataColumn security = new DataColumn("security", typeof(string));
            reportTable.Columns.Add(security);

            DataColumn imageUrlCol = new DataColumn("imageUrl", typeof(string));
            reportTable.Columns.Add(imageUrlCol);

            DataColumn managePermissionUrlCol = new DataColumn("managePermissionUrl", typeof(string));
            reportTable.Columns.Add(managePermissionUrlCol);

            DataColumn pathCol = new DataColumn("path", typeof(string));
            reportTable.Columns.Add(pathCol);

            return reportTable;
        }

        /// <summary>
        ///     Add a new row in the report table.
        /// </summary>
        /// <param name="reportTable">The report table.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="listId">The list id.</param>
        /// <param name="scopeType">The type of scope.</param>
        /// <param name="scopeName">The scope name.</param>
        /// <param name="accountDisplayName">The name of the account.</param>
        /// <param name="accountType">The type of the account.</param>
        /// <param name="accountLoginName">The name of the account login.</param>
        /// <param name="permissionLevelId">The id of the permission level.</param>
        /// <param name="permissionLevelName">The name of the permission level.</param>
        /// <param name="givenVia">The given via.</param>
        /// <param name="security">The security type.</param>
        /// <param name="imageUrl">The image URL.</param>
        /// <param name="managePermissionUrl">The manage permission URL.</param>
        /// <param name="path">The path.</param>
        public static void AddRow(DataTable reportTable, Guid webId, Guid listId, ScopeType scopeType, string scopeName, 
                                  string accountDisplayName, string accountType, string accountLoginName, int permissionLevelId, 
                                  string permissionLevelName, string givenVia, string security, string imageUrl, string managePermissionUrl, 
                                  string path)
        {
            // Expects a table made by CreateReportTable; a table missing any of these columns
            // makes the indexer throw ArgumentException.
            DataRow dr = reportTable.NewRow();

            dr["webId"] = webId;
            dr["listId"] = listId;
            // Stored as the enum name text, so filters compare against names such as the ScopeType
            // member name, not its numeric value.
            dr["scopeType"] = scopeType.ToString();
            dr["scopeName"] = scopeName;
            dr["accountDisplayName"] = accountDisplayName;
            dr["accountType"] = accountType;
            dr["accountLoginName"] = accountLoginName;
            dr["permissionLevelId"] = permissionLevelId;
            dr["permissionLevelName"] = permissionLevelName;
            dr["givenVia"] = givenVia;
            dr["security"] = security;
            dr["imageUrl"] = imageUrl;
            dr["managePermissionUrl"] = managePermissionUrl;
            dr["path"] = path;

            // The row only becomes part of the table here; NewRow alone leaves it detached.
            reportTable.Rows.Add(dr);
        }
    }
}
