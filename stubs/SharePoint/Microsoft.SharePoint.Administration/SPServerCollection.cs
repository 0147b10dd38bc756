// Stand-in for Microsoft.SharePoint.Administration.SPServerCollection, which no registry serves: the farm's servers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPServerCollection : IEnumerable<SPServer>
    {
        readonly SPFarm farm;

        internal SPServerCollection(SPFarm farm) { this.farm = farm; }

        List<SPServer> Items { get { return SecurityXml.Children(farm.Xml, "Servers", "Server").Select(e => new SPServer(e)).ToList(); } }

        public int Count { get { return SecurityXml.Children(farm.Xml, "Servers", "Server").Count(); } }

        /// <summary>The server of that name, or null.</summary>
        public SPServer this[string name]
        {
            get { return Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<SPServer> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
