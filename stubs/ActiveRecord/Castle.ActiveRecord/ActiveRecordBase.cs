// Stand-in for Castle.ActiveRecord (not served by any registry): an entity saves, updates and deletes itself, and
// its class finds its rows, through NHibernate sessions (see ActiveRecordStarter.Run).
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace Castle.ActiveRecord
{
    public abstract class ActiveRecordBase<T> where T : class
    {
        /// <summary>
        /// Inserts a new entity or updates a stored one: a versioned entity by its version (never saved: 0, the mapping's
        /// unsaved-value, see MappingWriter), others by their key.
        /// </summary>
        public virtual void Save()
        {
            ActiveRecordStarter.Run(session => session.SaveOrUpdate(this));
        }

        public virtual void SaveAndFlush()
        {
            ActiveRecordStarter.Run(session =>
            {
                session.SaveOrUpdate(this);
                session.Flush();
            });
        }

        public virtual void UpdateAndFlush()
        {
            ActiveRecordStarter.Run(session =>
            {
                session.Update(this);
                session.Flush();
            });
        }

        public virtual void DeleteAndFlush()
        {
            ActiveRecordStarter.Run(session =>
            {
                session.Delete(this);
                session.Flush();
            });
        }

        /// <summary>Deletes every row of the entity, with what its relations cascade to.</summary>
        public static void DeleteAll()
        {
            ActiveRecordStarter.Run(session => session.Delete("from " + typeof(T).FullName));
        }

        public static int Count()
        {
            return ActiveRecordStarter.Run(session =>
                session.CreateCriteria(typeof(T)).SetProjection(Projections.RowCount()).UniqueResult<int>());
        }

        public static T[] FindAll(params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session => Criteria(session, null, criteria).List<T>().ToArray());
        }

        public static T[] FindAll(Order order, params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session => Criteria(session, new[] { order }, criteria).List<T>().ToArray());
        }

        /// <summary>The one row that matches, or null; more than one is an error.</summary>
        public static T FindOne(params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session => Criteria(session, null, criteria).UniqueResult<T>());
        }

        /// <summary>The first row that matches, or null.</summary>
        public static T FindFirst(params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session =>
                Criteria(session, null, criteria).SetMaxResults(1).List<T>().FirstOrDefault());
        }

        /// <summary>maxResults rows from row firstResult (0-based) on, in the orders given.</summary>
        public static T[] SlicedFindAll(int firstResult, int maxResults, Order[] orders, params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session =>
                Criteria(session, orders, criteria).SetFirstResult(firstResult).SetMaxResults(maxResults).List<T>().ToArray());
        }

        internal static ICriteria Criteria(ISession session, Order[] orders, ICriterion[] criteria)
        {
            var query = session.CreateCriteria(typeof(T));
            foreach (var criterion in criteria)
            {
                query.Add(criterion);
            }
            if (orders != null)
            {
                foreach (var order in orders)
                {
                    query.AddOrder(order);
                }
            }
            return query;
        }
    }
}
