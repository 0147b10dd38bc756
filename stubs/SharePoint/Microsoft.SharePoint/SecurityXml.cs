// Stand-in for Microsoft.SharePoint: helpers of the security, feature and administration stand-ins for reading and
// writing their elements of the in-memory farm document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    internal static class SecurityXml
    {
        public static string Get(XElement e, string name, string fallback = null)
        {
            XAttribute a = e == null ? null : e.Attribute(name);
            return a == null ? fallback : a.Value;
        }

        public static int GetInt(XElement e, string name, int fallback = 0)
        {
            int value;
            return int.TryParse(Get(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        public static bool GetBool(XElement e, string name, bool fallback = false)
        {
            string s = Get(e, name);
            if (string.IsNullOrEmpty(s)) return fallback;
            return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1";
        }

        public static Guid GetGuid(XElement e, string name)
        {
            Guid value;
            return Guid.TryParse(Get(e, name), out value) ? value : Guid.Empty;
        }

        public static DateTime GetDate(XElement e, string name)
        {
            DateTime value;
            return DateTime.TryParse(Get(e, name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value) ? value : DateTime.MinValue;
        }

        public static T GetEnum<T>(XElement e, string name, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(Get(e, name), true, out value) ? value : fallback;
        }

        public static void Set(XElement e, string name, object value)
        {
            if (value == null) { e.SetAttributeValue(name, null); return; }
            if (value is bool) value = (bool)value ? "TRUE" : "FALSE";
            else if (value is DateTime) value = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            else if (value is IFormattable) value = ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            e.SetAttributeValue(name, value.ToString());
        }

        /// <summary>The child element of that name, created when missing.</summary>
        public static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }

        public static IEnumerable<XElement> Children(XElement parent, string container, string item)
        {
            XElement c = parent == null ? null : parent.Element(container);
            return c == null ? Enumerable.Empty<XElement>() : c.Elements(item);
        }

        /// <summary>
        /// Reads the &lt;Property Key Value [Type]/&gt; children of an element; a value with a Type (a class name other than
        /// string) is made from its text by the type's converter or static Parse method.
        /// </summary>
        public static System.Collections.Hashtable ReadProperties(XElement e)
        {
            var table = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (XElement p in Children(e, "Properties", "Property"))
                table[Get(p, "Key")] = FromText(Get(p, "Value"), Get(p, "Type"));
            return table;
        }

        static object FromText(string text, string typeName)
        {
            if (text == null || string.IsNullOrEmpty(typeName)) return text;
            Type type = Type.GetType(typeName, false);
            if (type == null || type == typeof(string)) return text;
            try
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
                if (converter != null && converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
                var parse = type.GetMethod("Parse", new[] { typeof(string) });
                if (parse != null && parse.IsStatic) return parse.Invoke(null, new object[] { text });
            }
            catch (Exception) { }
            return text;
        }

        public static void WriteProperties(XElement e, System.Collections.IDictionary table)
        {
            XElement props = e.Element("Properties");
            if (props != null) props.Remove();
            if (table == null || table.Count == 0) return;
            props = new XElement("Properties");
            foreach (System.Collections.DictionaryEntry entry in table)
            {
                var p = new XElement("Property", new XAttribute("Key", entry.Key.ToString()), new XAttribute("Value", Convert.ToString(entry.Value, CultureInfo.InvariantCulture) ?? string.Empty));
                if (entry.Value != null && !(entry.Value is string))
                {
                    Type type = entry.Value.GetType();
                    p.Add(new XAttribute("Type", type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName));
                }
                props.Add(p);
            }
            e.Add(props);
        }

        public static void Save()
        {
            SPFarm farm = SPFarm.Local;
            if (farm != null) farm.Save();
        }
    }
}
