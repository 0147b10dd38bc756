// Stand-in for Microsoft.SharePoint.Taxonomy.Generic.GenericCollection, which no registry serves: a read-only list of
// taxonomy objects.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Taxonomy.Generic
{
    public partial class GenericCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        internal GenericCollection(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        /// <summary>
        /// Unlike the taxonomy library's class, this stub offers no index by position.
        /// </summary>
        public int Count
        {
            get { return this.items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
