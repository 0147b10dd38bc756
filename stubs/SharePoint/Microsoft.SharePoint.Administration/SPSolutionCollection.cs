// Stand-in for Microsoft.SharePoint.Administration.SPSolutionCollection, which no registry serves: the solution
// packages added to the farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPSolutionCollection : IEnumerable<SPSolution>
    {
        readonly SPFarm farm;

        internal SPSolutionCollection(SPFarm farm) { this.farm = farm; }

        List<SPSolution> Items { get { return SecurityXml.Children(farm.Xml, "Solutions", "Solution").Select(e => new SPSolution(e)).ToList(); } }

        public int Count { get { return Items.Count; } }

        /// <summary>The solution of that id, or null.</summary>
        public SPSolution this[Guid id] { get { return Items.FirstOrDefault(s => s.Id == id); } }

        /// <summary>The solution of that file name, or null.</summary>
        public SPSolution this[string name]
        {
            get { return Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Adds the package at the path as a solution named after the file (not deployed).</summary>
        public SPSolution Add(string solutionFilePath)
        {
            string name = Path.GetFileName(solutionFilePath);
            if (this[name] != null) throw new SPException(string.Format("A solution with the same name \"{0}\" already exists.", name));
            var xml = new XElement("Solution", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", name), new XAttribute("Deployed", "FALSE"));
            SecurityXml.Child(farm.Xml, "Solutions").Add(xml);
            SecurityXml.Save();
            return new SPSolution(xml);
        }

        public void Remove(Guid id)
        {
            SPSolution solution = this[id];
            if (solution == null) throw new ArgumentException("The solution does not exist.", "id");
            if (solution.Deployed) throw new SPException("The solution is deployed; retract it first.");
            solution.Delete();
        }

        public IEnumerator<SPSolution> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
