using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ElriFen.Common.Xml
{
    /// <summary>
    /// The XML serializer under the name that 009, 020 and 030 import. It hands on to 005's
    /// ElriFen.Util.Xml.XmlSerializerT&lt;T&gt;; only the encoded form is its own.
    /// </summary>
    public static class XmlSerializerT<T>
    {
        public static string Serialize(T obj)
        {
            return global::ElriFen.Util.Xml.XmlSerializerT<T>.Serialize(obj);
        }

        /// <summary>
        /// The XML text as it is saved in that encoding: its declaration names the encoding, and a
        /// Unicode encoding's byte order mark is left out.
        /// </summary>
        public static string Serialize(T obj, Encoding encoding)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, obj);
                }
                byte[] bytes = stream.ToArray();
                byte[] preamble = encoding.GetPreamble();
                int skip = bytes.Length >= preamble.Length && bytes.Take(preamble.Length).SequenceEqual(preamble) ? preamble.Length : 0;
                return encoding.GetString(bytes, skip, bytes.Length - skip);
            }
        }

        public static T Deserialize(string xml)
        {
            return global::ElriFen.Util.Xml.XmlSerializerT<T>.Deserialize(xml);
        }
    }
}
