/*
 * Wraps JavaScriptSerializer so callers can serialize a type T to JSON, or deserialize it from
 * JSON, in one call; each call creates a fresh serializer with default settings.
 */
namespace ElriFen.CrossSiteLookup.Utilities
{
    public static class JsonSerializer<T>
    {
        public static string Serialize(T serializableObject)
        {
            var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsonSerializer.Serialize(serializableObject);
        }

        public static T Deserialize(string serializedInfo)
        {
            var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsonSerializer.Deserialize<T>(serializedInfo);
        }
    }
}
