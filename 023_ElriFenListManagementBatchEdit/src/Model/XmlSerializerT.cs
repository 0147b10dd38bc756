/*
 * Turns a TYPE instance into XML text or an XmlNode and back with XmlSerializer, building a new
 * serializer on each call. SerializeToXmlNode reuses the string form and loads it into a fresh
 * document, and the Encoding overload writes indented XML into memory and reads it back as a
 * string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public static class XmlSerializerT<TYPE>
    {
        public static string Serialize(TYPE obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            StringBuilder builder = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(builder))
            {
                // A StringWriter reports UTF-16, so the XML declaration written here names that
                // encoding.
                serializer.Serialize(stringWriter, obj);
            }
            return builder.ToString();
        }

        public static TYPE Deserialize(String xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            using (StringReader xmlReader = new StringReader(xml))
            {
                return (TYPE)serializer.Deserialize(xmlReader);
            }
        }

        public static TYPE Deserialize(XmlNode xmlNode)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            using (XmlNodeReader xmlNodeReader = new XmlNodeReader(xmlNode))
            {
                return (TYPE)serializer.Deserialize(xmlNodeReader);
            }
        }

        public static XmlNode SerializeToXmlNode(TYPE obj)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Serialize(obj));
            // The root element is returned and still belongs to the new XmlDocument.
            return xmlDoc.DocumentElement;
        }

        public static string Serialize(TYPE obj, Encoding encoding)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            MemoryStream stream = new MemoryStream();

            XmlTextWriter w = new XmlTextWriter(stream, encoding);
            // Output is indented two spaces per level.
            w.Formatting = Formatting.Indented;
            w.Indentation = 2;
            serializer.Serialize(w, obj);
            // The stream is rewound before reading; StreamReader detects a byte order mark and
            // otherwise reads the bytes as UTF-8.
            stream.Position = 0;
            return (new StreamReader(stream)).ReadToEnd();
        }

    }
}
