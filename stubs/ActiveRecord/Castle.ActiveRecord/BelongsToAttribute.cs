// Stand-in for Castle.ActiveRecord (not served by any registry): a reference to another entity through a key column.
using System;

namespace Castle.ActiveRecord
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BelongsToAttribute : Attribute
    {
        public BelongsToAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; private set; }
    }
}
