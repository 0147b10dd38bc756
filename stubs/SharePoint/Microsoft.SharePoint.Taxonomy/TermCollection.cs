// Stand-in for Microsoft.SharePoint.Taxonomy.TermCollection, which no registry serves.
using System.Collections.Generic;
using Microsoft.SharePoint.Taxonomy.Generic;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TermCollection : GenericCollection<Term>
    {
        internal TermCollection(IEnumerable<Term> terms)
            : base(terms)
        {
        }
    }
}
