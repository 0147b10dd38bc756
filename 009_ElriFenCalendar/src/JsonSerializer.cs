using System.Web.Script.Serialization;

namespace ElriFen.Calendar
{
    /// <summary>
    /// A thin wrapper over JavaScriptSerializer with a new instance per call.
    /// </summary>
    public static class JsonSerializer<T>
    {
        /// <summary>
        /// Serializes an object to string.
        /// </summary>
        /// <param name="serializableObject">The object to serialize.</param>
        /// <returns></returns>
        public static string Serialize(T serializableObject)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // Raised to the maximum, since the default length limit makes larger payloads, such as
            // long event lists, throw.
            json.MaxJsonLength = int.MaxValue;
            return json.Serialize(serializableObject);
        }

        /// <summary>
        /// Deserializes an object from the specified string.
        /// </summary>
        /// <param name="serializedInfo">The serialized string.</param>
        public static T Deserialize(string serializedInfo)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            json.MaxJsonLength = int.MaxValue;
            return json.Deserialize<T>(serializedInfo);
        }
    }
}
