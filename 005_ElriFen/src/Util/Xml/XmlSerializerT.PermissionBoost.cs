/*
 * Serializes an object to indented XML text whose declaration names the chosen encoding.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ElriFen.Util.Xml
{
    // Serialize with a chosen encoding (008's settings export writes UTF-8).
    public static partial class XmlSerializerT<TYPE>
    {
        public static string Serialize(TYPE obj, Encoding encoding)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TYPE));
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, obj);
                }
                // The stream is read only after the writer's using block has closed it, so all
                // buffered output is there. The encoding's preamble decodes as a leading byte
                // order mark, which is trimmed off.
                return encoding.GetString(stream.ToArray()).TrimStart('\uFEFF');
            }
        }
    }
}
