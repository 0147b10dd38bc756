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

        public string Name { get; }

        public TraceSeverity TraceSeverity { get; set; }

        public EventSeverity EventSeverity { get; set; }

        public SPDiagnosticsArea Area { get; internal set; }
    }
}
