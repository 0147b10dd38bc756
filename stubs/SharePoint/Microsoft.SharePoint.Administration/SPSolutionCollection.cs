// Stand-in for Microsoft.SharePoint.Administration.SPSolutionCollection, which no registry serves: the solution
// packages added to the farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPSolutionCollection : IEnumerable<SPSolution>
    {
        readonly SPFarm farm;

        internal SPSolutionCollection(SPFarm farm) { this.farm = farm; }

        List<SPSolution> Items { get { return SecurityXml.Children(farm.Xml, "Solutions", "Solution").Select(e => new SPSolution(e)).ToList(); } }

        /// <summary>The solution of that id, or null.</summary>
        public SPSolution this[Guid id] { get { return Items.FirstOrDefault(s => s.Id == id); } }

        /// <summary>The solution of that file name, or null.</summary>
        public SPSolution this[string name]
        {
            get { return Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<SPSolution> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
