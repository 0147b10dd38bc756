// Stand-in for Castle.ActiveRecord (not served by any registry): the class-level finders of an entity type, for
// code outside the entity class.
using System.Linq;
using NHibernate.Criterion;

namespace Castle.ActiveRecord
{
    public static class ActiveRecordMediator<T> where T : class
    {
        public static T[] FindAll(params ICriterion[] criteria)
        {
            return ActiveRecordStarter.Run(session => ActiveRecordBase<T>.Criteria(session, null, criteria).List<T>().ToArray());
        }
    }
}
