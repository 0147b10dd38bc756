// Stand-in for Castle.ActiveRecord (not served by any registry): a many-to-many link through a join table.
using System;

namespace Castle.ActiveRecord
{
    [AttributeUsage(AttributeTargets.Property)]
    public class HasAndBelongsToManyAttribute : Attribute
    {
        public HasAndBelongsToManyAttribute(Type mapType)
        {
            MapType = mapType;
        }

        public Type MapType { get; private set; }

        public string Table { get; set; }

        /// <summary>The join table's column that holds this entity's key.</summary>
        public string ColumnKey { get; set; }

        /// <summary>The join table's column that holds the other entity's key.</summary>
        public string ColumnRef { get; set; }
    }
}
