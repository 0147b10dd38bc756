/*
 * Carries the result of GetLastCreateItemLookupValuesAsJson for JSON serialization: the
 * preselected item's id and display text and the encoded lookup values.
 */
using System;

namespace ElriFen.CrossSiteLookup.Service
{
    [Serializable]
    public class LookupValueInfo
    {
        private string lastCreateItemText;
        /// <summary>
        /// Kept as a string; "0" means no item was found.
        /// </summary>
        private string lastCreateItemId;
        private string lookupResources;

        public string LastCreateItemText
        {
            get { return lastCreateItemText; }
            set { lastCreateItemText = value; }
        }

        public string LastCreateItemId
        {
            get { return lastCreateItemId; }
            set { lastCreateItemId = value; }
        }

        public string LookupResources
        {
            get { return lookupResources; }
            set { lookupResources = value; }
        }
    }
}
