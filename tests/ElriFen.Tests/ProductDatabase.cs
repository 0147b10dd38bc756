using System;
using ElriFen.EnterpriseSolution.DAL;
using Npgsql;

namespace ElriFen.Tests
{
    /// <summary>
    /// A database of its own for the test run, on the PostgreSQL server of the ELRIFEN_DB setting, opened through the
    /// product's DatabaseStarter once (as the program's start does) and dropped when the run ends.
    /// </summary>
    internal static class ProductDatabase
    {
        private static readonly Lazy<string> Name = new Lazy<string>(Create);

        public static void Open()
        {
            var name = Name.Value;
        }

        private static string Create()
        {
            string server = DatabaseStarter.ConnectionString;
            string name = "elrifen_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Execute(server, "CREATE DATABASE " + name);
            bool dropped = false;
            EventHandler drop = (sender, e) =>
            {
                if (dropped)
                {
                    return;
                }
                dropped = true;
                NpgsqlConnection.ClearAllPools();
                Execute(server, "DROP DATABASE IF EXISTS " + name + " WITH (FORCE)");
            };
            // The runner may run the tests in an application domain of their own, which is unloaded and not exited.
            AppDomain.CurrentDomain.DomainUnload += drop;
            AppDomain.CurrentDomain.ProcessExit += drop;
            DatabaseStarter.Initialize(new NpgsqlConnectionStringBuilder(server) { Database = name }.ConnectionString);
            return name;
        }

        private static void Execute(string connectionString, string sql)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
