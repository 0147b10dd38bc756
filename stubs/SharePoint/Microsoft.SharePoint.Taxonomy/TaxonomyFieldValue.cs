// Stand-in for Microsoft.SharePoint.Taxonomy.TaxonomyFieldValue, which no registry serves: one term of a managed
// metadata column, written as "Label|TermGuid" (or "WssId;#Label|TermGuid").
using System;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomyFieldValue
    {
        public TaxonomyFieldValue(string fieldValue)
        {
            this.WssId = -1;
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
                int wssId;
                if (int.TryParse(text.Substring(0, hash), out wssId))
                {
                    this.WssId = wssId;
                }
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

        /// <summary>The id of the term in the site's hidden list of used terms; -1 when the value has none.</summary>
        public int WssId { get; set; }

        public string Label { get; set; }

        /// <summary>The term's id as text; empty when the value names no term.</summary>
        public string TermGuid { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.TermGuid) ? this.Label : this.Label + "|" + this.TermGuid;
        }
    }
}
