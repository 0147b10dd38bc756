// Stand-in for Microsoft.SharePoint.Taxonomy.TaxonomyFieldValue, which no registry serves: one term of a managed
// metadata column, written as "Label|TermGuid" (read also as "WssId;#Label|TermGuid", the id in the site's list of used
// terms, which the stand-in does not keep).
using System;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomyFieldValue
    {
        public TaxonomyFieldValue(string fieldValue)
        {
            this.Label = string.Empty;
            this.TermGuid = string.Empty;
            if (string.IsNullOrEmpty(fieldValue))
            {
                return;
            }
            string text = fieldValue;
            int hash = text.IndexOf(";#", StringComparison.Ordinal);
            if (hash > 0)
            {
                text = text.Substring(hash + 2);
            }
            int bar = text.LastIndexOf('|');
            Guid termGuid;
            if (bar >= 0 && Guid.TryParse(text.Substring(bar + 1), out termGuid))
            {
                this.Label = text.Substring(0, bar);
                this.TermGuid = termGuid.ToString();
            }
            else
            {
                this.Label = text;
            }
        }

        public string Label { get; private set; }

        /// <summary>The term's id as text; empty when the value names no term.</summary>
        public string TermGuid { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.TermGuid) ? this.Label : this.Label + "|" + this.TermGuid;
        }
    }
}
