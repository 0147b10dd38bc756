namespace ElriFen.Core.Collection
{
    /// <summary>ElriFen.Util.Xml.SerializableDictionary under the name that 021 imports.</summary>
    public class SerializableDictionary<TKey, TValue> : global::ElriFen.Util.Xml.SerializableDictionary<TKey, TValue>
    {
    }
}
