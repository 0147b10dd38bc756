/*
 * Stores name/value string pairs in the PMSettings table, keyed by Name, with no Version column,
 * so concurrent updates go unchecked.
 */
using ActiveRecord = Castle.ActiveRecord;
using NContext = NHibernate.Context;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule
{
    [ActiveRecord.ActiveRecord("PMSettings")]
    public class Settings : ActiveRecord.ActiveRecordBase<Settings>
    {
        [ActiveRecord.PrimaryKey]
        public string Name { get; set; }

        [ActiveRecord.Property("Value")]
        public string Value { get; set; }
    }
}
