// Stand-in for Castle.ActiveRecord (not served by any registry): two entities that share one key.
using System;

namespace Castle.ActiveRecord
{
    public enum CascadeEnum
    {
        None,
        All
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToOneAttribute : Attribute
    {
        /// <summary>The other entity's type; the property's type when not set.</summary>
        public Type MapType { get; set; }

        public CascadeEnum Cascade { get; set; }
    }
}
