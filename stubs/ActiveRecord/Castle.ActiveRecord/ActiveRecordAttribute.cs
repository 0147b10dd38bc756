// Stand-in for Castle.ActiveRecord (not served by any registry): marks an entity class and names its table.
using System;

namespace Castle.ActiveRecord
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActiveRecordAttribute : Attribute
    {
        public ActiveRecordAttribute(string table)
        {
            Table = table;
        }

        public string Table { get; private set; }
    }
}
