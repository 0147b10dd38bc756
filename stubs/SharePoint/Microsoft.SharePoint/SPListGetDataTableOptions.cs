// Stand-in for Microsoft.SharePoint.SPListGetDataTableOptions, which no registry serves.
using System;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPListGetDataTableOptions { None = 0 }
}
