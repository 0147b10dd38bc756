// Stand-in for Microsoft.SharePoint.Administration.SPDiagnosticsCategory, which no registry serves: a logging
// category with its trace and event levels.
namespace Microsoft.SharePoint.Administration
{
    public partial class SPDiagnosticsCategory
    {
        public SPDiagnosticsCategory(string name, TraceSeverity traceSeverity, EventSeverity eventSeverity)
        {
            Name = name;
            TraceSeverity = traceSeverity;
            EventSeverity = eventSeverity;
        }

        internal string Name { get; }

        internal TraceSeverity TraceSeverity { get; }

        internal EventSeverity EventSeverity { get; }

        internal SPDiagnosticsArea Area { get; set; }
    }
}
