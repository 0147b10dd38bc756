// Stand-in for Castle.ActiveRecord (not served by any registry): the entity's key and how it is generated.
using System;

namespace Castle.ActiveRecord
{
    public enum PrimaryKeyType
    {
        /// <summary>Chosen from the property's type: a new Guid, a number from the database, or a value the code sets.</summary>
        Native,
        Guid,
        Increment,
        /// <summary>The key of the entity on the other side of the class's one-to-one link.</summary>
        Foreign
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute()
            : this(PrimaryKeyType.Native)
        {
        }

        public PrimaryKeyAttribute(PrimaryKeyType generator)
        {
            Generator = generator;
        }

        public PrimaryKeyType Generator { get; private set; }
    }
}
