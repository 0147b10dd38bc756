/*
 * Reads and writes a dictionary's entries through IXmlSerializable, while the caller's serializer
 * writes and reads the enclosing element. New key and value serializers are made on every call, so
 * any type XmlSerializer accepts can serve as key or value.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ElriFen.Util.Xml
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one &lt;item&gt; per entry, holding a &lt;key&gt; and a
    /// &lt;value&gt; element, each serialized as its own type.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ItemElement = "item";
        private const string KeyElement = "key";
        private const string ValueElement = "value";

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // The reader starts on the dictionary's own element; a self-closing one is read past
            // and yields no entries.
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }

            reader.MoveToContent();
            // Each entry must appear as item, then key, then value, in that order. Add throws on a
            // repeated key, so a document with duplicate keys fails to read.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ItemElement);
                reader.ReadStartElement(KeyElement);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement(ValueElement);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this.Add(key, value);
                reader.MoveToContent();
            }

            // Consumes the dictionary's end tag, so the caller's reader continues after the
            // dictionary.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the entries, because the calling serializer has already opened the
        /// dictionary's element and closes it afterwards.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement(ItemElement);
                writer.WriteStartElement(KeyElement);
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement(ValueElement);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
