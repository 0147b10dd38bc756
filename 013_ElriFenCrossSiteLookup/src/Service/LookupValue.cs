namespace ElriFen.CrossSiteLookup.Service
{
    /// <summary>One choice of a lookup column: the source item's id and the text shown for it.</summary>
    public class LookupValue
    {
        public LookupValue(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; private set; }

        public string Name { get; private set; }
    }
}
