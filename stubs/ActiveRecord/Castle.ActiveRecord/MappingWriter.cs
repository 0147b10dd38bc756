// Stand-in for Castle.ActiveRecord (not served by any registry): writes an NHibernate mapping (hbm XML) from an
// entity class's attributes. Names are quoted, so tables and columns keep the case the attributes give them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Castle.ActiveRecord
{
    internal static class MappingWriter
    {
        private static readonly XNamespace Hbm = "urn:nhibernate-mapping-2.2";

        public static string Write(Type type)
        {
            var record = type.GetCustomAttribute<ActiveRecordAttribute>();
            if (record == null)
            {
                throw new ArgumentException(string.Format("{0} has no [ActiveRecord] attribute.", type.FullName));
            }

            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var key = properties.SingleOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
            if (key == null)
            {
                throw new ArgumentException(string.Format("{0} has no [PrimaryKey] property.", type.FullName));
            }

            var members = new List<XElement>();
            members.Add(IdElement(type, key, properties));
            foreach (var property in properties)
            {
                var version = property.GetCustomAttribute<VersionAttribute>();
                if (version != null)
                {
                    members.Add(new XElement(Hbm + "version", new XAttribute("name", property.Name), new XAttribute("column", Quote(version.Column)),
                        new XAttribute("unsaved-value", "0")));
                }
            }
            foreach (var property in properties)
            {
                var element = MemberElement(type, property);
                if (element != null)
                {
                    members.Add(element);
                }
            }

            var mapping = new XElement(Hbm + "hibernate-mapping",
                new XAttribute("auto-import", "false"),
                new XElement(Hbm + "class",
                    new XAttribute("name", TypeName(type)),
                    new XAttribute("table", Quote(record.Table)),
                    new XAttribute("lazy", "false"),
                    members));
            return mapping.ToString();
        }

        private static XElement IdElement(Type type, PropertyInfo key, PropertyInfo[] properties)
        {
            var generator = key.GetCustomAttribute<PrimaryKeyAttribute>().Generator;
            var element = new XElement(Hbm + "generator");
            switch (generator)
            {
                case PrimaryKeyType.Guid:
                    element.Add(new XAttribute("class", "guid"));
                    break;
                case PrimaryKeyType.Increment:
                    element.Add(new XAttribute("class", "increment"));
                    break;
                case PrimaryKeyType.Foreign:
                    var link = properties.SingleOrDefault(p => p.IsDefined(typeof(OneToOneAttribute)));
                    if (link == null)
                    {
                        throw new ArgumentException(string.Format("{0} has a foreign key but no [OneToOne] property.", type.FullName));
                    }
                    element.Add(new XAttribute("class", "foreign"),
                        new XElement(Hbm + "param", new XAttribute("name", "property"), link.Name));
                    break;
                default:
                    if (key.PropertyType == typeof(Guid))
                    {
                        element.Add(new XAttribute("class", "guid"));
                    }
                    else if (key.PropertyType == typeof(int) || key.PropertyType == typeof(long))
                    {
                        element.Add(new XAttribute("class", "native"));
                    }
                    else
                    {
                        element.Add(new XAttribute("class", "assigned"));
                    }
                    break;
            }
            // A versioned entity's version alone tells whether it is saved: one still at its unsaved version is inserted
            // however it is reached (a direct save or its parent's cascade), even when the product set its key first.
            return new XElement(Hbm + "id",
                new XAttribute("name", key.Name),
                new XAttribute("column", Quote(key.Name)),
                properties.Any(p => p.IsDefined(typeof(VersionAttribute))) ? new XAttribute("unsaved-value", "undefined") : null,
                element);
        }

        private static XElement MemberElement(Type type, PropertyInfo property)
        {
            var column = property.GetCustomAttribute<PropertyAttribute>();
            if (column != null)
            {
                var element = new XElement(Hbm + "property", new XAttribute("name", property.Name));
                var columnElement = new XElement(Hbm + "column", new XAttribute("name", Quote(column.Column ?? property.Name)));
                // A string column with no ColumnType gets sql-type text here, and no length from
                // the attribute is read. Castle ActiveRecord instead writes the property
                // attribute's Length as the column's length.
                if (!string.IsNullOrEmpty(column.ColumnType))
                {
                    element.Add(new XAttribute("type", column.ColumnType));
                }
                else if (property.PropertyType == typeof(string))
                {
                    // Texts have no length in the attributes: PostgreSQL's text holds any length.
                    columnElement.Add(new XAttribute("sql-type", "text"));
                }
                element.Add(columnElement);
                return element;
            }

            var belongsTo = property.GetCustomAttribute<BelongsToAttribute>();
            if (belongsTo != null)
            {
                return new XElement(Hbm + "many-to-one",
                    new XAttribute("name", property.Name),
                    new XAttribute("class", TypeName(property.PropertyType)),
                    new XAttribute("column", Quote(belongsTo.Column ?? property.Name)));
            }

            var hasMany = property.GetCustomAttribute<HasManyAttribute>();
            if (hasMany != null)
            {
                var bag = new XElement(Hbm + "bag",
                    new XAttribute("name", property.Name),
                    new XAttribute("lazy", "false"),
                    new XAttribute("inverse", hasMany.Inverse ? "true" : "false"),
                    new XAttribute("cascade", hasMany.Cascade == ManyRelationCascadeEnum.All ? "all" : "none"));
                if (hasMany.BatchSize > 0)
                {
                    bag.Add(new XAttribute("batch-size", hasMany.BatchSize));
                }
                bag.Add(new XElement(Hbm + "key", new XAttribute("column", Quote(BackReferenceColumn(type, hasMany.MapType)))),
                    new XElement(Hbm + "one-to-many", new XAttribute("class", TypeName(hasMany.MapType))));
                return bag;
            }

            var manyToMany = property.GetCustomAttribute<HasAndBelongsToManyAttribute>();
            if (manyToMany != null)
            {
                return new XElement(Hbm + "bag",
                    new XAttribute("name", property.Name),
                    new XAttribute("table", Quote(manyToMany.Table)),
                    new XAttribute("lazy", "false"),
                    new XElement(Hbm + "key", new XAttribute("column", Quote(manyToMany.ColumnKey))),
                    new XElement(Hbm + "many-to-many",
                        new XAttribute("class", TypeName(manyToMany.MapType)),
                        new XAttribute("column", Quote(manyToMany.ColumnRef))));
            }

            var oneToOne = property.GetCustomAttribute<OneToOneAttribute>();
            if (oneToOne != null)
            {
                var key = type.GetProperties().Single(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
                bool constrained = key.GetCustomAttribute<PrimaryKeyAttribute>().Generator == PrimaryKeyType.Foreign;
                return new XElement(Hbm + "one-to-one",
                    new XAttribute("name", property.Name),
                    new XAttribute("class", TypeName(oneToOne.MapType ?? property.PropertyType)),
                    new XAttribute("cascade", oneToOne.Cascade == CascadeEnum.All ? "all" : "none"),
                    new XAttribute("constrained", constrained ? "true" : "false"));
            }
            return null;
        }

        /// <summary>The column of the child's [BelongsTo] that points back at the parent.</summary>
        private static string BackReferenceColumn(Type parent, Type child)
        {
            foreach (var property in child.GetProperties())
            {
                var belongsTo = property.GetCustomAttribute<BelongsToAttribute>();
                if (belongsTo != null && property.PropertyType == parent)
                {
                    return belongsTo.Column ?? property.Name;
                }
            }
            throw new ArgumentException(string.Format("{0} has no [BelongsTo] property of type {1}.", child.FullName, parent.FullName));
        }

        private static string TypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// Every name goes out wrapped in backticks, which NHibernate takes as a quoted identifier.
        /// Castle ActiveRecord writes names as the attributes give them, quoted only where the
        /// attribute itself wraps them in backticks.
        /// </summary>
        private static string Quote(string name)
        {
            return "`" + name + "`";
        }
    }
}
