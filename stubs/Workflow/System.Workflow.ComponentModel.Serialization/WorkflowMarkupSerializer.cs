// Stand-in for WF3 (System.Workflow.ComponentModel.Serialization): writes an activity tree as workflow
// markup (XOML) and reads it back. Activities are elements named after their types; names, set property values and
// bindings are attributes; objects and lists that are not simple values are property elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace System.Workflow.ComponentModel.Serialization
{
    public class WorkflowMarkupSerializer
    {
        public static readonly DependencyProperty XClassProperty = DependencyProperty.Register("Class", typeof(string), typeof(WorkflowMarkupSerializer));

        internal const string WorkflowNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/workflow";
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private Dictionary<string, string> prefixes;

        public void Serialize(XmlWriter writer, object obj)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            prefixes = new Dictionary<string, string>();
            CollectNamespaces(obj, 0);
            WriteObject(writer, obj, true, 0);
            writer.Flush();
        }

        // Reads markup written as above (or by hand in the same form) back into an activity tree.
        public object Deserialize(XmlReader reader)
        {
            // The library class also has overloads that take an IDesignerSerializationManager and
            // report errors through it; this stub reads only from a bare reader.
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            XDocument document = XDocument.Load(reader);
            return ReadObject(document.Root);
        }

        private static object ReadObject(XElement element)
        {
            Type type = ResolveType(element.Name);
            object obj = Activator.CreateInstance(type);
            Activity activity = obj as Activity;
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                if (attribute.Name.Namespace == XamlNamespace)
                {
                    if (activity != null && attribute.Name.LocalName == "Name")
                    {
                        activity.Name = attribute.Value;
                    }
                    else if (activity != null && attribute.Name.LocalName == "Class")
                    {
                        activity.SetValue(XClassProperty, attribute.Value);
                    }
                    continue;
                }
                SetMember(obj, attribute.Name.LocalName, attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    ReadPropertyElement(obj, child.Name.LocalName.Substring(dot + 1), child);
                }
                else if (obj is CompositeActivity)
                {
                    ((CompositeActivity)obj).Activities.Add((Activity)ReadObject(child));
                }
                else
                {
                    // Failures in this stub raise XmlException, where the library class raises
                    // WorkflowMarkupSerializationException.
                    throw new XmlException("Element " + child.Name + " is not allowed inside " + element.Name + ".");
                }
            }
            return obj;
        }

        private static void ReadPropertyElement(object obj, string name, XElement element)
        {
            PropertyInfo property = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property == null)
            {
                throw new XmlException(obj.GetType().FullName + " has no property " + name + ".");
            }
            if (typeof(IList).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsArray)
            {
                IList list = property.CanRead ? (IList)property.GetValue(obj, null) : null;
                if (list == null)
                {
                    list = (IList)Activator.CreateInstance(property.PropertyType);
                    property.SetValue(obj, list, null);
                }
                foreach (XElement item in element.Elements())
                {
                    list.Add(ReadObject(item));
                }
                return;
            }
            XElement single = null;
            foreach (XElement item in element.Elements())
            {
                single = item;
            }
            if (single != null)
            {
                property.SetValue(obj, ReadObject(single), null);
            }
        }

        // An attribute is a binding ("{ActivityBind name,Path=path}"), a dependency property value or a property value.
        private static void SetMember(object obj, string name, string text)
        {
            DependencyObject dependencyObject = obj as DependencyObject;
            DependencyProperty dependencyProperty = dependencyObject == null ? null : DependencyProperty.Find(obj.GetType(), name);
            // Of the markup extensions the library reads, such as x:Type or x:Null, this stub
            // knows only ActivityBind; any other value in braces is taken as plain text.
            if (text.StartsWith("{ActivityBind ", StringComparison.Ordinal) && text.EndsWith("}", StringComparison.Ordinal))
            {
                string[] parts = text.Substring(14, text.Length - 15).Split(',');
                ActivityBind bind = new ActivityBind(parts[0].Trim());
                foreach (string part in parts)
                {
                    string trimmed = part.Trim();
                    if (trimmed.StartsWith("Path=", StringComparison.Ordinal))
                    {
                        bind.Path = trimmed.Substring(5);
                    }
                }
                if (dependencyProperty == null)
                {
                    throw new XmlException(obj.GetType().FullName + " has no dependency property " + name + " to bind.");
                }
                dependencyObject.SetBinding(dependencyProperty, bind);
                return;
            }
            if (text.StartsWith("{}", StringComparison.Ordinal))
            {
                text = text.Substring(2);
            }
            PropertyInfo property = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property != null && property.CanWrite)
            {
                property.SetValue(obj, FromText(property.PropertyType, text), null);
            }
            else if (dependencyProperty != null)
            {
                dependencyObject.SetValue(dependencyProperty, FromText(dependencyProperty.PropertyType, text));
            }
            else
            {
                throw new XmlException(obj.GetType().FullName + " has no property " + name + ".");
            }
        }

        private static object FromText(Type type, string text)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (typeof(Type).IsAssignableFrom(type))
            {
                return ResolveTypeName(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Type ResolveType(XName name)
        {
            string uri = name.NamespaceName;
            if (uri == WorkflowNamespace)
            {
                foreach (Type candidate in typeof(Activity).Assembly.GetTypes())
                {
                    if (candidate.IsPublic && candidate.Name == name.LocalName && candidate.Namespace.StartsWith("System.Workflow.", StringComparison.Ordinal))
                    {
                        return candidate;
                    }
                }
            }
            else if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = uri.Substring(14).Split(new[] { ';' }, 2);
                string assembly = parts.Length > 1 && parts[1].StartsWith("Assembly=", StringComparison.Ordinal) ? parts[1].Substring(9) : null;
                string fullName = parts[0].Length == 0 ? name.LocalName : parts[0] + "." + name.LocalName;
                Type type = ResolveTypeName(assembly == null ? fullName : fullName + ", " + assembly);
                if (type != null)
                {
                    return type;
                }
            }
            throw new XmlException("Unknown type " + name + ".");
        }

        private static Type ResolveTypeName(string name)
        {
            Type type = Type.GetType(name);
            if (type != null)
            {
                return type;
            }
            string shortName = name.Split(',')[0].Trim();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(shortName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private void CollectNamespaces(object obj, int depth)
        {
            if (obj == null || depth > 20)
            {
                return;
            }
            NamespaceOf(obj.GetType());
            CompositeActivity composite = obj as CompositeActivity;
            if (composite != null)
            {
                foreach (Activity child in composite.Activities)
                {
                    CollectNamespaces(child, depth + 1);
                }
            }
            foreach (KeyValuePair<string, object> member in Members(obj))
            {
                IEnumerable list = member.Value as IEnumerable;
                if (list != null && !(member.Value is string))
                {
                    foreach (object item in list)
                    {
                        if (item != null && !IsSimple(item.GetType()))
                        {
                            CollectNamespaces(item, depth + 1);
                        }
                    }
                }
                else if (member.Value != null && !IsSimple(member.Value.GetType()) && !(member.Value is ActivityBind))
                {
                    CollectNamespaces(member.Value, depth + 1);
                }
            }
        }

        private string NamespaceOf(Type type)
        {
            if (type.Namespace != null && type.Namespace.StartsWith("System.Workflow.", StringComparison.Ordinal))
            {
                return WorkflowNamespace;
            }
            string uri = "clr-namespace:" + type.Namespace + ";Assembly=" + type.Assembly.FullName;
            if (!prefixes.ContainsKey(uri))
            {
                prefixes[uri] = "ns" + prefixes.Count.ToString(CultureInfo.InvariantCulture);
            }
            return uri;
        }

        private void WriteObject(XmlWriter writer, object obj, bool isRoot, int depth)
        {
            Type type = obj.GetType();
            string uri = NamespaceOf(type);
            writer.WriteStartElement(uri == WorkflowNamespace ? null : prefixes[uri], type.Name, uri);
            if (isRoot)
            {
                writer.WriteAttributeString("xmlns", "x", null, XamlNamespace);
                if (uri != WorkflowNamespace)
                {
                    writer.WriteAttributeString("xmlns", null, null, WorkflowNamespace);
                }
                foreach (KeyValuePair<string, string> prefix in prefixes)
                {
                    writer.WriteAttributeString("xmlns", prefix.Value, null, prefix.Key);
                }
            }
            Activity activity = obj as Activity;
            if (activity != null)
            {
                if (isRoot)
                {
                    string className = activity.GetValue(XClassProperty) as string;
                    if (!string.IsNullOrEmpty(className))
                    {
                        writer.WriteAttributeString("x", "Class", XamlNamespace, className);
                    }
                }
                if (!string.IsNullOrEmpty(activity.Name))
                {
                    writer.WriteAttributeString("x", "Name", XamlNamespace, activity.Name);
                }
            }
            List<KeyValuePair<string, object>> complex = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, object> member in Members(obj))
            {
                if (member.Value is ActivityBind)
                {
                    ActivityBind bind = (ActivityBind)member.Value;
                    writer.WriteAttributeString(member.Key, "{ActivityBind " + bind.Name + ",Path=" + bind.Path + "}");
                }
                else if (IsSimple(member.Value.GetType()))
                {
                    string text = ToText(member.Value);
                    writer.WriteAttributeString(member.Key, text.StartsWith("{", StringComparison.Ordinal) ? "{}" + text : text);
                }
                else
                {
                    complex.Add(member);
                }
            }
            // Past a nesting depth of 20, this stub writes neither property elements nor child
            // activities, so deeper parts of the tree are left out of the markup; the library
            // class has no such limit.
            if (depth < 20)
            {
                foreach (KeyValuePair<string, object> member in complex)
                {
                    writer.WriteStartElement(uri == WorkflowNamespace ? null : prefixes[uri], type.Name + "." + member.Key, uri);
                    IEnumerable list = member.Value as IEnumerable;
                    if (list != null)
                    {
                        foreach (object item in list)
                        {
                            if (item != null && !IsSimple(item.GetType()))
                            {
                                WriteObject(writer, item, false, depth + 1);
                            }
                        }
                    }
                    else
                    {
                        WriteObject(writer, member.Value, false, depth + 1);
                    }
                    writer.WriteEndElement();
                }
                CompositeActivity composite = obj as CompositeActivity;
                if (composite != null)
                {
                    foreach (Activity child in composite.Activities)
                    {
                        WriteObject(writer, child, false, depth + 1);
                    }
                }
            }
            writer.WriteEndElement();
        }

        // The values to write: bindings, then readable properties holding something other than their default (for an
        // object that is not an activity, the value a new object of its type has).
        private static IEnumerable<KeyValuePair<string, object>> Members(object obj)
        {
            // This stub picks the properties to write only by comparing them with their defaults.
            // The library class also honours DesignerSerializationVisibility and DefaultValue
            // attributes, and it writes event handlers as method-name attributes. Events are never
            // written here, and delegate values are dropped.
            List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
            object fresh = obj is Activity || obj.GetType().GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(obj.GetType());
            HashSet<string> done = new HashSet<string>();
            DependencyObject dependencyObject = obj as DependencyObject;
            if (dependencyObject != null)
            {
                foreach (KeyValuePair<DependencyProperty, ActivityBind> bind in dependencyObject.binds)
                {
                    result.Add(new KeyValuePair<string, object>(bind.Key.Name, bind.Value));
                    done.Add(bind.Key.Name);
                }
            }
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (done.Contains(property.Name) || property.GetIndexParameters().Length > 0 || !property.CanRead || IsBaseMember(property))
                {
                    continue;
                }
                bool isList = typeof(IList).IsAssignableFrom(property.PropertyType);
                if (!property.CanWrite && !isList)
                {
                    continue;
                }
                object value;
                object unset;
                try
                {
                    value = property.GetValue(obj, null);
                    unset = fresh == null || !property.PropertyType.IsValueType ? null : property.GetValue(fresh, null);
                }
                catch (Exception)
                {
                    continue;
                }
                if (value == null || value is Activity || value is IDictionary || value is Delegate)
                {
                    continue;
                }
                if (isList && ((IList)value).Count == 0)
                {
                    continue;
                }
                if (property.PropertyType.IsValueType && value.Equals(unset ?? Activator.CreateInstance(property.PropertyType)))
                {
                    continue;
                }
                result.Add(new KeyValuePair<string, object>(property.Name, value));
                done.Add(property.Name);
            }
            return result;
        }

        private static bool IsBaseMember(PropertyInfo property)
        {
            Type declaring = property.DeclaringType;
            return declaring == typeof(Activity) || declaring == typeof(CompositeActivity) || declaring == typeof(DependencyObject);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(TimeSpan)
                || type == typeof(DateTime) || type == typeof(decimal) || typeof(Type).IsAssignableFrom(type);
        }

        private static string ToText(object value)
        {
            Type type = value as Type;
            if (type != null)
            {
                return type.AssemblyQualifiedName;
            }
            if (value is bool)
            {
                return (bool)value ? "True" : "False";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
