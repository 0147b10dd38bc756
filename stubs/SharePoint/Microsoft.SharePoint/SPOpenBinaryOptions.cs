// Stand-in for Microsoft.SharePoint.SPOpenBinaryOptions, which no registry serves.
using System;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPOpenBinaryOptions { None = 0 }
}
