// Stand-in for Microsoft.SharePoint.Administration.TraceSeverity and EventSeverity, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum TraceSeverity { None = 0, Unexpected = 10, Monitorable = 15, High = 20, Medium = 50, Verbose = 100, VerboseEx = 200, Exception = 300 }

    public enum EventSeverity { None = 0, ErrorCritical = 1, Error = 10, Warning = 50, Information = 80, Verbose = 100 }
}
