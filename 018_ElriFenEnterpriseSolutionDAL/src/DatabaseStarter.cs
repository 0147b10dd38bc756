using System;
using Castle.ActiveRecord;
using ElriFen.EnterpriseSolution.DAL.Entities.LogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;

namespace ElriFen.EnterpriseSolution.DAL
{
    /// <summary>
    /// Opens the product database for the entities: the program calls Initialize once at its start. The connection
    /// string is the setting ELRIFEN_DB (Npgsql's form), or the local PostgreSQL server's elrifen database.
    /// </summary>
    public static class DatabaseStarter
    {
        public const string ConnectionSetting = "ELRIFEN_DB";

        public const string DefaultConnectionString = "Host=127.0.0.1;Port=5432;Database=elrifen;Username=elrifen;Password=elrifen";

        public static readonly Type[] EntityTypes =
        {
            typeof(Settings), typeof(UserProfile), typeof(Permission), typeof(AccessControlList), typeof(Role),
            typeof(LogInfo), typeof(OperationLogInfo), typeof(PermissionOperationLogDetailInfo),
            typeof(InheritanceOperationLogDetailInfo), typeof(CloneOperationFromUserLogInfo),
            typeof(GroupOperationLogDetailInfo), typeof(Task)
        };

        public static string ConnectionString
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable(ConnectionSetting);
                return string.IsNullOrEmpty(setting) ? DefaultConnectionString : setting;
            }
        }

        public static void Initialize()
        {
            Initialize(ConnectionString);
        }

        /// <summary>Maps the entities to the database and creates the tables it lacks.</summary>
        public static void Initialize(string connectionString)
        {
            ActiveRecordStarter.Initialize(connectionString, EntityTypes);
            ActiveRecordStarter.UpdateSchema();
        }
    }
}
