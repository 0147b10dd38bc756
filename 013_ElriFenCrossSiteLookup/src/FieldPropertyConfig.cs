/*
 * Holds a field's configuration string as a key/value dictionary. The constructor decodes it with
 * LookupUtility, the Set, Get and Remove methods edit the dictionary in memory, and ToString
 * encodes it back. Changes therefore reach the string form only through ToString.
 */
using System.Collections.Generic;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CrossSiteLookup
{
    public class FieldPropertyConfig
    {
        private Dictionary<string, string> dict = null;

        internal FieldPropertyConfig(string config)
        {
            dict = LookupUtility.FieldPropertyDictionaryDecode(config);
        }

        /// <summary>
        /// A null or empty key is ignored. An existing key has its value replaced, so keys stay
        /// unique.
        /// </summary>
        public void SetProperty(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (dict.ContainsKey(key))
                {
                    dict[key] = value;
                }
                else
                {
                    dict.Add(key, value);
                }
            }
        }

        /// <summary>
        /// An empty key and an absent key both yield string.Empty, so a caller cannot tell a
        /// missing property from one stored as empty.
        /// </summary>
        public string GetProperty(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            else
            {
                if (dict.ContainsKey(key))
                {
                    return dict[key];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool RemoveProperty(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (dict.ContainsKey(key))
                {
                    return dict.Remove(key);
                }
            }

            return false;
        }

        public override string ToString()
        {
            return LookupUtility.FieldPropertyDictionaryEncode(dict);
        }
    }
}
