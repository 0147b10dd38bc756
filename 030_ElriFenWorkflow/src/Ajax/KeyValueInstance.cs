namespace ElriFen.Workflow.Ajax
{
    /// <summary>A key and its value, written to JSON as {"Key":..., "Value":...}.</summary>
    public class KeyValueInstance<TKey, TValue>
    {
        public KeyValueInstance()
        {
        }

        public KeyValueInstance(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
