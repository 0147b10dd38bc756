// Stand-in for Microsoft.SharePoint.Administration.SPWebApplicationCollection, which no registry serves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplicationCollection : IEnumerable<SPWebApplication>
    {
        private readonly SPFarm farm;

        internal SPWebApplicationCollection(SPFarm farm)
        {
            this.farm = farm;
        }

        private List<SPWebApplication> All()
        {
            return farm.Xml.Elements("WebApplication").Select(x => new SPWebApplication(farm, x)).ToList();
        }

        public int Count { get { return farm.Xml.Elements("WebApplication").Count(); } }

        public SPWebApplication this[Guid id]
        {
            get { return All().FirstOrDefault(a => a.Id == id); }
        }

        public SPWebApplication this[string name]
        {
            get { return All().FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<SPWebApplication> GetEnumerator()
        {
            return All().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
