// Stand-in for Microsoft.SharePoint.SPItemEventDataCollection, which no registry serves: field values of an item
// event (internal field name to value).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial class SPItemEventDataCollection : IEnumerable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string fieldName]
        {
            get
            {
                object value;
                return values.TryGetValue(fieldName, out value) ? value : null;
            }
            set { values[fieldName] = value; }
        }

        public int Count { get { return values.Count; } }

        internal IEnumerable<KeyValuePair<string, object>> Pairs { get { return values; } }

        public IEnumerator GetEnumerator()
        {
            var entries = new List<DictionaryEntry>();
            foreach (KeyValuePair<string, object> pair in values) entries.Add(new DictionaryEntry(pair.Key, pair.Value));
            return entries.GetEnumerator();
        }
    }
}
