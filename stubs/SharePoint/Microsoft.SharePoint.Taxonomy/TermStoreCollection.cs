// Stand-in for Microsoft.SharePoint.Taxonomy.TermStoreCollection, which no registry serves: the term stores of the farm file.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Taxonomy.Generic;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TermStoreCollection : GenericCollection<TermStore>
    {
        internal TermStoreCollection(XElement stores)
            : base(stores == null ? Enumerable.Empty<TermStore>() : stores.Elements("TermStore").Select(x => new TermStore(x)))
        {
        }

        /// <summary>The store with this id (a TaxonomyField's SspId); an ArgumentOutOfRangeException when there is none.</summary>
        public TermStore this[Guid id]
        {
            get
            {
                foreach (TermStore store in this)
                {
                    if (store.Id == id)
                    {
                        return store;
                    }
                }
                throw new ArgumentOutOfRangeException("id", "No term store has the id " + id + ".");
            }
        }
    }
}
