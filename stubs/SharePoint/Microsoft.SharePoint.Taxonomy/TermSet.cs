// Stand-in for Microsoft.SharePoint.Taxonomy.TermSet, which no registry serves: one TermSet element of a term store.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TermSet
    {
        internal TermSet(TermStore store, XElement xml)
        {
            this.TermStore = store;
            this.Xml = xml;
        }

        internal TermStore TermStore { get; }

        internal XElement Xml { get; }

        /// <summary>The root terms of the set.</summary>
        public TermCollection Terms
        {
            get { return new TermCollection(this.Xml.Elements("Term").Select(x => new Term(this.TermStore, x))); }
        }

        /// <summary>Every term of the set, at any depth, whose name is the label (ignoring case); with trimUnavailable,
        /// only those available for tagging.</summary>
        public TermCollection GetTerms(string termLabel, bool trimUnavailable)
        {
            return new TermCollection(this.Xml.Descendants("Term")
                .Select(x => new Term(this.TermStore, x))
                .Where(t => string.Equals(t.Name, termLabel, StringComparison.OrdinalIgnoreCase) && (!trimUnavailable || t.IsAvailableForTagging)));
        }

        /// <summary>Adds a root term with a new id. The language must be one of the store's (its DefaultLanguage);
        /// the change is kept by TermStore.CommitAll.</summary>
        public Term CreateTerm(string name, int lcid)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                throw new ArgumentNullException("name");
            }
            if (lcid != this.TermStore.DefaultLanguage)
            {
                throw new ArgumentException("The term store has no working language " + lcid + ".", "lcid");
            }
            XElement term = new XElement("Term", new XAttribute("Id", Guid.NewGuid().ToString("B")), new XAttribute("Name", name.Trim()));
            this.Xml.Add(term);
            return new Term(this.TermStore, term);
        }
    }
}
