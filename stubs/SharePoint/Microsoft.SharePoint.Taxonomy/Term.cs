// Stand-in for Microsoft.SharePoint.Taxonomy.Term, which no registry serves: one Term element of a term set.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class Term
    {
        internal Term(TermStore store, XElement xml)
        {
            this.TermStore = store;
            this.Xml = xml;
        }

        internal TermStore TermStore { get; }

        internal XElement Xml { get; }

        /// <summary>
        /// In this stub Id and TermStore are internal; in the taxonomy library both are public
        /// properties of every term.
        /// </summary>
        internal Guid Id
        {
            get { return TaxonomyXml.GetGuid(this.Xml, "Id"); }
        }

        public string Name
        {
            get { return (string)this.Xml.Attribute("Name") ?? string.Empty; }
        }

        public bool IsAvailableForTagging
        {
            get { return (bool?)this.Xml.Attribute("AvailableForTagging") ?? true; }
        }

        /// <summary>The child terms.</summary>
        public TermCollection Terms
        {
            get { return new TermCollection(this.Xml.Elements("Term").Select(x => new Term(this.TermStore, x))); }
        }
    }
}
