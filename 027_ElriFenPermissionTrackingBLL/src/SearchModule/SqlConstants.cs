/*
 * Builds search SQL from .sql templates embedded in the assembly, each loaded by resource name and
 * filled with string.Format. Slot {0} receives one INSERT per principal ID into the
 * @PrincipalIdCollection table variable. The remaining slots receive either "--", which turns the
 * rest of that template line into a SQL comment, or an empty string, which leaves the line active.
 * The "All" methods pass "--" in slot {1} and the "Unique" methods pass an empty string there.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace ElriFen.PermissionTracking.BLL.SearchModule
{
    internal class SqlConstants
    {
        public static string GetAllWebToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.WebToItemsSql.sql"),
                InsertPrinciplIds(principlIds), "--");
        }

        public static string GetUniqueWebToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.WebToItemsSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty);
        }

        public static string GetAllWebToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.WebToFolderSql.sql"),
                InsertPrinciplIds(principlIds), "--");
        }

        public static string GetUniqueWebToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.WebToFolderSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty);
        }

        public static string GetAllListToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.ListToItemSql.sql"),
                InsertPrinciplIds(principlIds), "--");
        }

        public static string GetUniqueListToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.ListToItemSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty);
        }

        public static string GetAllListToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.ListToFolderSql.sql"),
                InsertPrinciplIds(principlIds), "--");
        }

        public static string GetUniqueListToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.ListToFolderSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty);
        }

        /// <summary>
        /// FolderToItemSql serves both item and folder targets. Slot {2} is "--" for the two item
        /// methods and empty for the two folder methods. The four methods therefore pass (--, --),
        /// (empty, --), (--, empty) and (empty, empty).
        /// </summary>
        public static string GetAllFolderToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.FolderToItemSql.sql"),
                InsertPrinciplIds(principlIds), "--", "--");
        }

        public static string GetUniqueFolderToItemSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.FolderToItemSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty, "--");
        }

        public static string GetAllFolderToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.FolderToItemSql.sql"),
                InsertPrinciplIds(principlIds), "--", string.Empty);
        }

        public static string GetUniqueFolderToFolderSql(int[] principlIds)
        {
            return string.Format(GetCommandTemplate("ElriFen.PermissionTracking.BLL.SearchModule.FolderToItemSql.sql"),
                InsertPrinciplIds(principlIds), string.Empty, string.Empty);
        }

        private static string InsertPrinciplIds(IEnumerable<int> principlIds)
        {
            var sql = new StringBuilder();
            foreach (var principlId in principlIds)
            {
                sql.AppendFormat("Insert Into @PrincipalIdCollection Values({0});", principlId);
            }
            return sql.ToString();
        }

        /// <summary>
        /// The name must match the embedded resource exactly; an unknown name gives a null stream,
        /// and StreamReader then throws. Encoding.Default is the machine's default code page.
        /// Because the text goes through string.Format, any literal brace in a template must be
        /// doubled.
        /// </summary>
        private static string GetCommandTemplate(string sqlFileName)
        {
            string sql;
            using (var reader = Assembly.GetExecutingAssembly().GetManifestResourceStream(sqlFileName))
            {
                using (var streamReader = new StreamReader(reader, Encoding.Default))
                {
                    sql = streamReader.ReadToEnd();
                }
            }
            return sql;
        }
    }
}
