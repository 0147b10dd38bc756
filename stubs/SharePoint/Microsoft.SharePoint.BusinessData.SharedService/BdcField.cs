// Stand-in for the Business Data Connectivity runtime, which no registry serves: a field of an external content type
// (see BdcService.cs), its type descriptor and the reading and writing of its values in a store row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    internal sealed class BdcField : IField, ITypeDescriptor
    {
        private readonly XElement xml;

        internal BdcField(XElement xml)
        {
            this.xml = xml;
        }

        public string Name
        {
            get { return (string)this.xml.Attribute("Name"); }
        }

        public string TypeName
        {
            get { return (string)this.xml.Attribute("TypeName") ?? "System.String"; }
        }

        public bool ContainsIdentifier
        {
            get { return (bool?)this.xml.Attribute("Identifier") ?? false; }
        }

        public ITypeDescriptor TypeDescriptor
        {
            get { return this; }
        }

        internal Type ClrType
        {
            get { return ClrTypeOf(this.TypeName); }
        }

        internal static Type ClrTypeOf(string typeName)
        {
            foreach (Type type in new[] { typeof(Guid), typeof(DateTime), typeof(bool), typeof(int), typeof(long), typeof(double), typeof(decimal) })
            {
                if (typeName.Contains(type.FullName))
                {
                    return type;
                }
            }
            return typeof(string);
        }

        /// <summary>The text of a store value as the field's type; null for missing or empty text of a non-string type.</summary>
        internal static object Convert(string typeName, string text)
        {
            Type type = ClrTypeOf(typeName);
            if (text == null || (text.Length == 0 && type != typeof(string)))
            {
                return null;
            }
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(bool)) return text == "1" || XmlConvert.ToBoolean(text.ToLowerInvariant());
            if (type == typeof(int)) return XmlConvert.ToInt32(text);
            if (type == typeof(long)) return XmlConvert.ToInt64(text);
            if (type == typeof(double)) return XmlConvert.ToDouble(text);
            if (type == typeof(decimal)) return XmlConvert.ToDecimal(text);
            return text;
        }

        internal static string ToText(object value)
        {
            if (value == null) return null;
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is bool) return XmlConvert.ToString((bool)value);
            if (value is IFormattable) return ((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return value.ToString();
        }

        internal static object Read(XElement row, BdcField field)
        {
            XElement value = row.Elements("Field").FirstOrDefault(x => (string)x.Attribute("Name") == field.Name);
            return value == null ? null : Convert(field.TypeName, value.Value);
        }

        internal static void Write(XElement row, string name, object value)
        {
            XElement element = row.Elements("Field").FirstOrDefault(x => (string)x.Attribute("Name") == name);
            string text = ToText(value);
            if (text == null)
            {
                if (element != null)
                {
                    element.Remove();
                }
                return;
            }
            if (element == null)
            {
                element = new XElement("Field", new XAttribute("Name", name));
                row.Add(element);
            }
            element.Value = text;
        }
    }

    internal sealed class BdcView : IView, IFieldCollection
    {
        private readonly BdcEntity entity;

        internal BdcView(BdcEntity entity)
        {
            this.entity = entity;
        }

        public IFieldCollection Fields
        {
            get { return this; }
        }

        /// <summary>A value for each field: null, or the default of a value type (an empty Guid, 0, false ...).</summary>
        public IFieldValueDictionary GetDefaultValues()
        {
            BdcFieldValues values = new BdcFieldValues(this.entity);
            foreach (BdcField field in this.entity.Fields)
            {
                Type type = field.ClrType;
                values[field.Name] = type.IsValueType && !field.TypeName.Contains("Nullable") ? Activator.CreateInstance(type) : null;
            }
            return values;
        }

        public IEnumerator<IField> GetEnumerator()
        {
            return this.entity.Fields.Cast<IField>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal sealed class BdcFieldValues : IFieldValueDictionary
    {
        private readonly BdcEntity entity;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal BdcFieldValues(BdcEntity entity)
        {
            this.entity = entity;
        }

        public object this[string fieldName]
        {
            get
            {
                object value;
                return this.values.TryGetValue(fieldName, out value) ? value : null;
            }
            set
            {
                if (!this.entity.Fields.Any(f => f.Name == fieldName))
                {
                    throw new ArgumentException("The external content type " + this.entity.Name + " has no field " + fieldName + ".");
                }
                this.values[fieldName] = value;
            }
        }
    }

    internal sealed class BdcMethodInstance : IMethodInstance, IFilterCollection
    {
        /// <summary>
        /// This method instance holds no filter descriptors from the model, so it has no filters to
        /// return; SharePoint builds the returned collection from the method's filter descriptors.
        /// </summary>
        public IFilterCollection GetFilters()
        {
            return this;
        }
    }
}
