// Stand-in for Spring.NET's XmlApplicationContext, which no registry serves: reads <object> definitions
// (id, type, singleton, constructor-arg, property with value or ref) from XML files and creates the named objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Spring.Context.Support
{
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> definitions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, object> singletons = new Dictionary<string, object>();

        public XmlApplicationContext(params string[] configurationLocations)
        {
            foreach (string location in configurationLocations ?? new string[0])
            {
                var document = new XmlDocument();
                document.Load(ToPath(location));
                foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "object"))
                {
                    definitions[element.GetAttribute("id")] = element;
                    if (element.HasAttribute("name"))
                    {
                        foreach (string alias in element.GetAttribute("name").Split(',', ';', ' ').Where(a => a.Length > 0))
                            definitions[alias] = element;
                    }
                }
            }
        }

        public object this[string name] => GetObject(name);

        public bool ContainsObject(string name) => definitions.ContainsKey(name);

        public object GetObject(string name) => GetObject(name, null);

        public object GetObject(string name, object[] arguments)
        {
            if (!definitions.TryGetValue(name, out XmlElement definition))
                throw new ArgumentException("No object named '" + name + "' is defined.", nameof(name));
            bool singleton = definition.GetAttribute("singleton") != "false" && definition.GetAttribute("scope") != "prototype";
            if (arguments == null && singleton && singletons.TryGetValue(name, out object existing))
                return existing;
            object created = Create(definition, arguments);
            if (arguments == null && singleton)
                singletons[name] = created;
            return created;
        }

        private object Create(XmlElement definition, object[] arguments)
        {
            Type type = ResolveType(definition.GetAttribute("type"));
            if (arguments == null)
            {
                arguments = definition.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "constructor-arg")
                    .Select(e => Value(e, null)).ToArray();
            }
            object instance = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, arguments, CultureInfo.InvariantCulture);
            foreach (XmlElement property in definition.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "property"))
            {
                PropertyInfo info = type.GetProperty(property.GetAttribute("name"));
                info.SetValue(instance, Value(property, info.PropertyType));
            }
            return instance;
        }

        private object Value(XmlElement element, Type target)
        {
            if (element.HasAttribute("ref"))
                return GetObject(element.GetAttribute("ref"));
            string text = element.HasAttribute("value") ? element.GetAttribute("value") : element.InnerText;
            if (target == null || target == typeof(string) || target == typeof(object))
                return text;
            if (target.IsEnum)
                return Enum.Parse(target, text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        internal static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName, false);
            if (type != null)
                return type;
            string simpleName = typeName.Split(',')[0].Trim();
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(simpleName, false)).FirstOrDefault(t => t != null);
            return type ?? throw new TypeLoadException("Type '" + typeName + "' of a Spring object could not be loaded.");
        }

        private static string ToPath(string location)
        {
            if (location.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                location = location.Substring("file://".Length);
            return location;
        }

        public void Dispose()
        {
            foreach (IDisposable disposable in singletons.Values.OfType<IDisposable>())
                disposable.Dispose();
            singletons.Clear();
        }
    }
}
