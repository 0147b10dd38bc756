namespace ElriFen.Core.Xml
{
    /// <summary>
    /// The XML serializer under the shape that 001, 007, 014, 016, 021, 023 and 027 call: one class with generic methods
    /// (and Deserialize as an extension of the XML text). It hands on to ElriFen.Util.Xml.XmlSerializerT&lt;T&gt;.
    /// </summary>
    public static class XmlSerializerT
    {
        public static string Serialize<T>(T obj)
        {
            return global::ElriFen.Util.Xml.XmlSerializerT<T>.Serialize(obj);
        }

        public static T Deserialize<T>(this string xml)
        {
            return global::ElriFen.Util.Xml.XmlSerializerT<T>.Deserialize(xml);
        }
    }
}
