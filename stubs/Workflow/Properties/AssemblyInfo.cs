// Stand-in for WF3 (System.Workflow.*): the SharePoint stand-in drives the scheduler through internal members.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Microsoft.SharePoint")]
