// Stand-in for Microsoft.SharePoint.SPFieldLookupValueCollection, which no registry serves: several lookup values,
// stored as "id;#value;#id;#value".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldLookupValueCollection : List<SPFieldLookupValue>
    {
        public SPFieldLookupValueCollection()
        {
        }

        public SPFieldLookupValueCollection(string fieldValue)
        {
            foreach (string[] pair in Pairs(fieldValue))
                Add(new SPFieldLookupValue(pair[0] + ";#" + pair[1]));
        }

        /// <summary>Splits "id;#value;#id;#value" into (id, value) pairs; ";;" inside a value stands for ";".</summary>
        internal static IEnumerable<string[]> Pairs(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                yield break;
            var parts = new List<string>();
            int start = 0;
            for (int i = 0; i < fieldValue.Length; i++)
            {
                if (fieldValue[i] == ';' && i + 1 < fieldValue.Length && fieldValue[i + 1] == ';')
                {
                    i++;
                    continue;
                }
                if (fieldValue[i] == ';' && i + 1 < fieldValue.Length && fieldValue[i + 1] == '#')
                {
                    parts.Add(fieldValue.Substring(start, i - start));
                    start = i + 2;
                    i++;
                }
            }
            parts.Add(fieldValue.Substring(start));
            if (parts.Count == 1)
            {
                yield return new[] { parts[0], string.Empty };
                yield break;
            }
            for (int i = 0; i + 1 < parts.Count; i += 2)
                yield return new[] { parts[i], parts[i + 1] };
        }

        public override string ToString()
        {
            return string.Join(";#", this.Select(v => v.ToString()));
        }
    }
}
