// Stand-in for Microsoft.SharePoint.SPViewCollection, which no registry serves: the views of a list.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPViewCollection : SPBaseCollection
    {
        private readonly SPList list;

        internal SPViewCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// Any read, even Count, adds an empty Views element to the list's XML when it has none.
        /// Reading SharePoint's collection leaves the list unchanged.
        /// </summary>
        private XElement Owner { get { return SPXml.Child(list.Xml, "Views"); } }

        public SPList List { get { return list; } }

        public override int Count { get { return Owner.Elements("View").Count(); } }

        public SPView this[int index] { get { return new SPView(list, Owner.Elements("View").ElementAt(index)); } }

        public SPView this[Guid id] { get { return list.GetView(id); } }

        public SPView this[string displayName]
        {
            get
            {
                XElement view = Owner.Elements("View").FirstOrDefault(v => string.Equals(SPXml.Get(v, "DisplayName"), displayName, StringComparison.OrdinalIgnoreCase));
                if (view == null)
                    throw new ArgumentException("The view " + displayName + " does not exist.");
                return new SPView(list, view);
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return Owner.Elements("View").Select(v => new SPView(list, v)).ToList().GetEnumerator();
        }
    }
}
