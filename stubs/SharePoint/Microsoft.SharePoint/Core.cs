// Stand-in for Microsoft.SharePoint (the SharePoint server object model), which no registry serves.
// Only the types and members that the product's files use; the farm is kept in memory.
using System;

namespace Microsoft.SharePoint
{
    public partial class SPWeb : IDisposable { public void Dispose() { } }
    public partial class SPList { }
    public partial class SPListItem { }
    public partial class SPField { }
    public partial class SPView { }
}
