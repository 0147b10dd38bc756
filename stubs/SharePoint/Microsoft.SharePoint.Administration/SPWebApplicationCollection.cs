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
        private readonly bool? administration;

        /// <summary>administration: only Central Administration (true), only the others (false), or all (null).</summary>
        internal SPWebApplicationCollection(SPFarm farm, bool? administration = null)
        {
            this.farm = farm;
            this.administration = administration;
        }

        private IEnumerable<XElement> Elements()
        {
            return farm.Xml.Elements("WebApplication").Where(x => administration == null || SecurityXml.GetBool(x, "Administration") == administration);
        }

        private List<SPWebApplication> All()
        {
            return Elements().Select(x => new SPWebApplication(farm, x)).ToList();
        }

        public int Count { get { return Elements().Count(); } }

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
