// Stand-in for Castle.ActiveRecord (not served by any registry): the entities whose BelongsTo points at this one.
using System;

namespace Castle.ActiveRecord
{
    public enum ManyRelationCascadeEnum
    {
        None,
        All
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class HasManyAttribute : Attribute
    {
        public HasManyAttribute(Type mapType)
        {
            MapType = mapType;
        }

        public Type MapType { get; private set; }

        public bool Inverse { get; set; }

        public ManyRelationCascadeEnum Cascade { get; set; }

        public int BatchSize { get; set; }
    }
}
