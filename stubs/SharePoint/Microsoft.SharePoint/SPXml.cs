// Stand-in for Microsoft.SharePoint, which no registry serves: helpers that read and write the farm file's elements.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SPXml
    {
        public static Guid GetGuid(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            Guid id;
            return text != null && Guid.TryParse(text, out id) ? id : Guid.Empty;
        }

        public static string Get(XElement element, string name, string fallback = null)
        {
            return (string)element.Attribute(name) ?? fallback;
        }

        public static bool GetBool(XElement element, string name, bool fallback = false)
        {
            string text = (string)element.Attribute(name);
            if (string.IsNullOrEmpty(text))
                return fallback;
            return text.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || text == "1";
        }

        public static void SetBool(XElement element, string name, bool value)
        {
            element.SetAttributeValue(name, value ? "TRUE" : "FALSE");
        }

        public static int GetInt(XElement element, string name, int fallback = 0)
        {
            int value;
            return int.TryParse((string)element.Attribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        public static XElement Child(XElement element, string name)
        {
            XElement child = element.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                element.Add(child);
            }
            return child;
        }

        public static string GetProperty(XElement element, string key)
        {
            XElement bag = element.Element("Properties");
            if (bag == null)
                return null;
            XElement property = bag.Elements("Property").FirstOrDefault(p => (string)p.Attribute("Key") == key);
            return property == null ? null : (string)property.Attribute("Value");
        }

        public static void SetProperty(XElement element, string key, string value)
        {
            XElement bag = Child(element, "Properties");
            XElement property = bag.Elements("Property").FirstOrDefault(p => (string)p.Attribute("Key") == key);
            if (value == null)
            {
                if (property != null)
                    property.Remove();
                return;
            }
            if (property == null)
                bag.Add(new XElement("Property", new XAttribute("Key", key), new XAttribute("Value", value)));
            else
                property.SetAttributeValue("Value", value);
        }

        /// <summary>The URL as an absolute http(s) URI, or null (a path like "/x" is not one, whatever the platform).</summary>
        public static Uri HttpUri(string url)
        {
            Uri uri;
            if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri;
            return null;
        }

        public static string CombineUrl(string left, string right)
        {
            if (string.IsNullOrEmpty(right))
                return left;
            if (string.IsNullOrEmpty(left))
                return right;
            return left.TrimEnd('/') + "/" + right.TrimStart('/');
        }
    }

    /// <summary>A Hashtable over an element's property bag: writes go to the farm file's element.</summary>
    internal class SPXmlHashtable : Hashtable
    {
        private readonly XElement owner;

        public SPXmlHashtable(XElement owner)
        {
            this.owner = owner;
            XElement bag = owner.Element("Properties");
            if (bag != null)
                foreach (XElement property in bag.Elements("Property"))
                    base[(string)property.Attribute("Key")] = (string)property.Attribute("Value");
        }

        public override object this[object key]
        {
            get { return base[key]; }
            // Each write also goes straight into the owner's property bag in the XML. A change
            // made through SharePoint's SPWeb.AllProperties reaches the web only when SPWeb.Update
            // is called.
            set
            {
                base[key] = value;
                SPXml.SetProperty(owner, Convert.ToString(key), value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public override void Add(object key, object value)
        {
            base.Add(key, value);
            SPXml.SetProperty(owner, Convert.ToString(key), value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public override void Remove(object key)
        {
            base.Remove(key);
            SPXml.SetProperty(owner, Convert.ToString(key), null);
        }
    }
}
