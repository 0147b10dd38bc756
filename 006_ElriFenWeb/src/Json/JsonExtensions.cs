using System.Web.Script.Serialization;

namespace ElriFen.Web.Json
{
    /// <summary>
    /// JSON text of objects, for the values that pages write into their client scripts.
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as JSON: a dictionary becomes an object with a property per key.
        /// </summary>
        public static string ToJson(this object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }
    }
}
