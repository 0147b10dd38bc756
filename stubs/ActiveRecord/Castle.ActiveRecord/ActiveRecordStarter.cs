// Stand-in for Castle.ActiveRecord (not served by any registry): maps the entity classes to NHibernate once, against
// PostgreSQL through Npgsql, and creates their tables.
using System;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;
using NHibernate.Tool.hbm2ddl;

namespace Castle.ActiveRecord
{
    public static class ActiveRecordStarter
    {
        private static readonly object Lock = new object();
        private static Configuration configuration;
        private static ISessionFactory sessionFactory;

        /// <summary>Maps the types to the database of the connection string (Npgsql's form). Done once per process.</summary>
        public static void Initialize(string connectionString, params Type[] types)
        {
            lock (Lock)
            {
                if (sessionFactory != null)
                {
                    throw new InvalidOperationException("ActiveRecord is initialised already.");
                }

                var cfg = new Configuration();
                cfg.DataBaseIntegration(db =>
                {
                    db.Dialect<PostgreSQL83Dialect>();
                    db.Driver<NpgsqlDriver>();
                    db.ConnectionString = connectionString;
                });
                foreach (var type in types)
                {
                    cfg.AddXmlString(MappingWriter.Write(type));
                }
                sessionFactory = cfg.BuildSessionFactory();
                configuration = cfg;
            }
        }

        /// <summary>Creates the tables, columns and keys that the database lacks; existing data stays.</summary>
        public static void UpdateSchema()
        {
            new SchemaUpdate(Configuration).Execute(false, true);
        }

        internal static ISession OpenSession()
        {
            if (sessionFactory == null)
            {
                throw new InvalidOperationException("ActiveRecord is not initialised: call ActiveRecordStarter.Initialize first.");
            }
            return sessionFactory.OpenSession();
        }

        private static Configuration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    throw new InvalidOperationException("ActiveRecord is not initialised: call ActiveRecordStarter.Initialize first.");
                }
                return configuration;
            }
        }

        /// <summary>Runs the work in the current TransactionScope, or else in a session and transaction of its own.</summary>
        internal static TResult Run<TResult>(Func<ISession, TResult> work)
        {
            var scope = TransactionScope.Current;
            if (scope != null)
            {
                return work(scope.Session);
            }
            using (var session = OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                var result = work(session);
                transaction.Commit();
                return result;
            }
        }

        internal static void Run(Action<ISession> work)
        {
            Run<object>(session =>
            {
                work(session);
                return null;
            });
        }
    }
}
