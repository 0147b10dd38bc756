// Stand-in for Castle.ActiveRecord (not served by any registry): a property stored in a column.
using System;

namespace Castle.ActiveRecord
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute()
        {
        }

        public PropertyAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; private set; }

        /// <summary>An NHibernate type name, such as StringClob.</summary>
        public string ColumnType { get; set; }

        /// <summary>The column's type in SQL Server's terms; PostgreSQL takes the type from ColumnType and the property.</summary>
        public string SqlType { get; set; }
    }
}
