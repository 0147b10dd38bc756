// Stand-in for Microsoft.SharePoint.SPBaseCollection, which no registry serves: the base of the object model's collections.
using System;
using System.Collections;

namespace Microsoft.SharePoint
{
    public abstract partial class SPBaseCollection : ICollection
    {
        public abstract int Count { get; }

        public abstract IEnumerator GetEnumerator();

        public bool IsSynchronized { get { return false; } }

        public object SyncRoot { get { return this; } }

        public void CopyTo(Array array, int index)
        {
            foreach (object o in this) array.SetValue(o, index++);
        }
    }
}
