namespace ElriFen.Core
{
    /// <summary>ElriFen.Util.Xml.SerializableDictionary under the name that 007 uses.</summary>
    public class SerializableDictionary<TKey, TValue> : global::ElriFen.Util.Xml.SerializableDictionary<TKey, TValue>
    {
    }
}
