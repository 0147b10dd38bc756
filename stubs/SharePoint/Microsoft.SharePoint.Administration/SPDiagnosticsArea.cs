// Stand-in for Microsoft.SharePoint.Administration.SPDiagnosticsArea, which no registry serves: a logging area and
// its categories.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPDiagnosticsArea
    {
        public SPDiagnosticsArea(string name, IEnumerable<SPDiagnosticsCategory> categories)
        {
            Name = name;
            Categories = new SPDiagnosticsCategoryCollection();
            foreach (SPDiagnosticsCategory category in categories)
            {
                category.Area = this;
                Categories.Add(category);
            }
        }

        /// <summary>
        /// Name is internal here, while SharePoint's SPDiagnosticsArea exposes Name publicly.
        /// </summary>
        internal string Name { get; }

        public SPDiagnosticsCategoryCollection Categories { get; }
    }

    public partial class SPDiagnosticsCategoryCollection : KeyedCollection<string, SPDiagnosticsCategory>
    {
        public SPDiagnosticsCategoryCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        protected override string GetKeyForItem(SPDiagnosticsCategory item) { return item.Name; }
    }
}
