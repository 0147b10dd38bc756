// Stand-in for Castle.ActiveRecord (not served by any registry): the version column of optimistic locking.
using System;

namespace Castle.ActiveRecord
{
    [AttributeUsage(AttributeTargets.Property)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; private set; }
    }
}
