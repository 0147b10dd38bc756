using System;
using ElriFen.Util.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace ElriFen.Util.Xml
{
    /// <summary>
    /// Generic XML Serializer/Deserializer class
    /// </summary>
    /// <typeparam name="TYPE">Type to serialize/deserialize</typeparam>
    public static partial class XmlSerializerT<TYPE>
    {
        /// <summary>
        /// Serialize a supplied object to an XML formatted string
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>XML string</returns>
        public static String Serialize(TYPE obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            StringBuilder builder = new StringBuilder();
            StringWriter writer = new StringWriter(builder);
            // StringWriter reports UTF-16, so the XML declaration written here names utf-16
            // whatever encoding the text is later saved in.
            serializer.Serialize(writer, obj);
            writer.Close();
            return builder.ToString();
        }

        /// <summary>
        /// Deserialize an XML string to an object of type TYPE
        /// </summary>
        public static TYPE Deserialize(String xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            StringReader reader = new StringReader(xml);
            // Throws InvalidOperationException when the text is malformed or its root element does
            // not match TYPE.
            return (TYPE)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Deserialize an XmlNode object to an object of type TYPE
        /// </summary>
        public static TYPE Deserialize(XmlNode xmlNode)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            XmlNodeReader reader = new XmlNodeReader(xmlNode);
            return (TYPE)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Serialize a supplied object to an XmlNode
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>XmlNode</returns>
        public static XmlNode SerializeToXmlNode(TYPE obj)
        {
            XmlDocument doc = new XmlDocument();
            // The returned element belongs to a new document, so callers must import it before
            // appending it to another XmlDocument.
            doc.LoadXml(Serialize(obj));
            return doc.DocumentElement;
        }
    }
};
