// Stand-in for Spring.NET's XmlApplicationContext, which no registry serves: reads <object> definitions
// (id, name, type, singleton/scope, constructor-arg, property) from XML files and creates the named objects.
// A value is a value or ref attribute, the element's text, or a child <value>, <ref object="..."/>, inline <object>
// or <list> of those; text is converted to the parameter's or property's type (numbers, enums, Type, string[]).
// An object of type Spring.Aop.Framework.ProxyFactoryObject is handed out as its target wrapped in its interceptors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Spring.Aop.Framework;

namespace Spring.Context.Support
{
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> definitions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<XmlElement, object> singletons = new Dictionary<XmlElement, object>();

        public XmlApplicationContext(params string[] configurationLocations)
        {
            foreach (string location in configurationLocations ?? new string[0])
            {
                var document = new XmlDocument();
                document.Load(ToPath(location));
                // Only top-level object elements are read. Spring.NET's import and alias elements
                // are skipped, and so are attributes such as init-method, destroy-method,
                // depends-on, parent and abstract.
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
            // Singletons are created only on their first request. Spring.NET creates its non-lazy
            // singletons when the context starts.
            if (arguments == null && singleton && singletons.TryGetValue(definition, out object existing))
                return existing;
            object created = Create(definition, arguments);
            if (arguments == null && singleton)
                singletons[definition] = created;
            return created;
        }

        private object Create(XmlElement definition, object[] arguments)
        {
            Type type = ResolveType(definition.GetAttribute("type"));
            object instance = arguments == null
                ? Construct(type, definition)
                : Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, arguments, CultureInfo.InvariantCulture);
            foreach (XmlElement property in Children(definition, "property"))
            {
                string name = property.GetAttribute("name");
                PropertyInfo info = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase)
                    ?? throw new ArgumentException("Type '" + type.FullName + "' has no property '" + name + "'.");
                info.SetValue(instance, ToType(Value(property), info.PropertyType));
            }
            if (instance is ProxyFactoryObject proxyFactory)
                return proxyFactory.GetObject(this);
            return instance;
        }

        private object Construct(Type type, XmlElement definition)
        {
            object[] values = Children(definition, "constructor-arg").Select(Value).ToArray();
            // Constructors are matched only by argument count, and the first one whose parameters
            // accept the converted values is used. Spring.NET can also place a constructor-arg by
            // its index, name or type attribute.
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != values.Length)
                    continue;
                object[] converted;
                try
                {
                    converted = values.Select((value, i) => ToType(value, parameters[i].ParameterType)).ToArray();
                }
                catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
                {
                    continue;
                }
                return constructor.Invoke(converted);
            }
            throw new MissingMethodException("Type '" + type.FullName + "' has no constructor that takes the " + values.Length + " configured argument(s).");
        }

        private static IEnumerable<XmlElement> Children(XmlElement element, string name) =>
            element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name);

        /// <summary>The value of a property or constructor-arg: an object, a text to convert, or a list of values.</summary>
        private object Value(XmlElement element)
        {
            if (element.HasAttribute("ref"))
                return GetObject(element.GetAttribute("ref"));
            if (element.HasAttribute("value"))
                return element.GetAttribute("value");
            XmlElement child = element.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            return child == null ? element.InnerText : ElementValue(child);
        }

        private object ElementValue(XmlElement element)
        {
            switch (element.LocalName)
            {
                case "value":
                    return element.InnerText;
                case "ref":
                    return GetObject(element.GetAttribute("object"));
                case "object":
                    return Create(element, null);
                case "list":
                    return element.ChildNodes.OfType<XmlElement>().Select(ElementValue).ToList();
                default:
                    throw new NotSupportedException("Element <" + element.LocalName + "> is not a value this context reads.");
            }
        }

        private static object ToType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (value is List<object> items && type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(ToType(items[i], type.GetElementType()), i);
                return array;
            }
            if (!(value is string text))
                throw new InvalidCastException("A " + value.GetType().FullName + " cannot be given where a " + type.FullName + " is expected.");
            if (type == typeof(Type))
                return ResolveType(text);
            if (type == typeof(string[]))
                return text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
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
