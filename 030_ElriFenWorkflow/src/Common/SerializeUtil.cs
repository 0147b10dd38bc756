using System;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// Turns the designer's models into the strings kept in lists and activity properties (XML), and
    /// into JSON for the designer page's script.
    /// </summary>
    public static class SerializeUtil
    {
        public static string Seralize(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            XmlSerializer serializer = new XmlSerializer(value.GetType());
            StringBuilder result = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(result, settings))
            {
                serializer.Serialize(writer, value);
            }
            return result.ToString();
        }

        /// <summary>An empty string gives null.</summary>
        public static object Deserialize(Type type, string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(type);
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader);
            }
        }

        public static string SeralizeToJson(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }
    }
}
