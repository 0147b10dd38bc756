// Stand-in for Microsoft.SharePoint.Taxonomy.TaxonomyFieldValueCollection, which no registry serves: the terms of a
// multi-value managed metadata column, written as "Label|TermGuid;Label|TermGuid".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomyFieldValueCollection : List<TaxonomyFieldValue>
    {
        /// <summary>
        /// This stub ignores the field argument, so the collection is not tied to any column;
        /// SharePoint's class keeps the field it is given.
        /// </summary>
        public TaxonomyFieldValueCollection(SPField field)
        {
        }

        /// <summary>Reads "Label|Guid;Label|Guid" and the ";#" form with lookup ids ("1;#Label|Guid;#2;#Label|Guid").</summary>
        public TaxonomyFieldValueCollection(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return;
            }
            if (fieldValue.Contains(";#"))
            {
                string[] parts = fieldValue.Split(new[] { ";#" }, StringSplitOptions.None);
                for (int i = 0; i < parts.Length; i++)
                {
                    int wssId;
                    if (int.TryParse(parts[i], out wssId) && i + 1 < parts.Length)
                    {
                        this.Add(new TaxonomyFieldValue(parts[i] + ";#" + parts[i + 1]));
                        i++;
                    }
                    else if (parts[i].Length > 0)
                    {
                        this.Add(new TaxonomyFieldValue(parts[i]));
                    }
                }
                return;
            }
            foreach (string part in fieldValue.Split(';'))
            {
                if (part.Trim().Length > 0)
                {
                    this.Add(new TaxonomyFieldValue(part));
                }
            }
        }

        public override string ToString()
        {
            return string.Join(";", this.Where(v => v != null && !string.IsNullOrEmpty(v.TermGuid)).Select(v => v.ToString()));
        }
    }
}
