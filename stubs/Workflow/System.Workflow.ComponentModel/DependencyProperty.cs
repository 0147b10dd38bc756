// Stand-in for WF3 (System.Workflow.ComponentModel): a named property slot registered for an owner type.
using System;
using System.Collections.Generic;

namespace System.Workflow.ComponentModel
{
    public sealed class DependencyProperty
    {
        private static readonly List<DependencyProperty> registered = new List<DependencyProperty>();

        private DependencyProperty(string name, Type propertyType, Type ownerType)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
        }

        public string Name { get; private set; }

        public Type PropertyType { get; private set; }

        public Type OwnerType { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            lock (registered)
            {
                foreach (DependencyProperty existing in registered)
                {
                    if (existing.OwnerType == ownerType && existing.Name == name)
                    {
                        throw new ArgumentException("DependencyProperty " + name + " is already registered for " + ownerType.FullName);
                    }
                }
                DependencyProperty property = new DependencyProperty(name, propertyType ?? typeof(object), ownerType);
                registered.Add(property);
                return property;
            }
        }

        // Finds a property registered on the type or one of its base types; registers one on the
        // given owner when none exists (used for the fields a workflow declares at run time).
        internal static DependencyProperty FromName(string name, Type ownerType, Type propertyType)
        {
            DependencyProperty property = Find(ownerType, name);
            return property ?? Register(name, propertyType, ownerType);
        }

        internal static DependencyProperty Find(Type type, string name)
        {
            lock (registered)
            {
                foreach (DependencyProperty property in registered)
                {
                    if (property.Name == name && property.OwnerType.IsAssignableFrom(type))
                    {
                        return property;
                    }
                }
            }
            return null;
        }

        internal object DefaultValue
        {
            // Registration here takes no metadata, so the default is always the type's default.
            // WF3 uses the DefaultValue of the PropertyMetadata given to Register.
            get { return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null; }
        }

        internal bool IsEvent
        {
            get { return typeof(Delegate).IsAssignableFrom(PropertyType); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
