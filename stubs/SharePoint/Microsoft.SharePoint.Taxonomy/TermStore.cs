// Stand-in for Microsoft.SharePoint.Taxonomy.TermStore, which no registry serves: one TermStore element of the farm file.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TermStore
    {
        internal TermStore(XElement xml)
        {
            this.Xml = xml;
        }

        internal XElement Xml { get; }

        internal Guid Id
        {
            get { return TaxonomyXml.GetGuid(this.Xml, "Id"); }
        }

        public int DefaultLanguage
        {
            get { return (int?)this.Xml.Attribute("DefaultLanguage") ?? 1033; }
        }

        /// <summary>The term set named by KeywordsTermSetId; null when the store has none.</summary>
        public TermSet KeywordsTermSet
        {
            get
            {
                Guid id = TaxonomyXml.GetGuid(this.Xml, "KeywordsTermSetId");
                return id == Guid.Empty ? null : this.GetTermSet(id);
            }
        }

        public TermSet GetTermSet(Guid termSetId)
        {
            XElement set = this.Xml.Descendants("TermSet").FirstOrDefault(x => TaxonomyXml.GetGuid(x, "Id") == termSetId);
            return set == null ? null : new TermSet(this, set);
        }

        /// <summary>The term with this id in the given term set, at any depth; null when it is not there.</summary>
        public Term GetTerm(Guid termSetId, Guid termId)
        {
            TermSet set = this.GetTermSet(termSetId);
            if (set == null)
            {
                return null;
            }
            XElement term = set.Xml.Descendants("Term").FirstOrDefault(x => TaxonomyXml.GetGuid(x, "Id") == termId);
            return term == null ? null : new Term(this, term);
        }

        /// <summary>Writes the farm file, with every term created since it was read.</summary>
        public void CommitAll()
        {
            SPFarm.Local.Save();
        }
    }

    internal static class TaxonomyXml
    {
        internal static Guid GetGuid(XElement xml, string name)
        {
            string text = (string)xml.Attribute(name);
            Guid id;
            return !string.IsNullOrEmpty(text) && Guid.TryParse(text, out id) ? id : Guid.Empty;
        }
    }
}
