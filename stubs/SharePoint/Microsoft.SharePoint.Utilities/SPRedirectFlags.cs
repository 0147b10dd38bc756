// Stand-in for Microsoft.SharePoint.Utilities.SPRedirectFlags and SPDateFormat, which no registry serves.
using System;

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, CheckUrl = 1, Trusted = 2, RelativeToLayoutsPage = 4, UseSource = 8, RelativeToLocalizedLayoutsPage = 0x14, DoNotEndResponse = 0x20, Static = 0x40, DoNotEncodeUrl = 0x80 }

    public enum SPDateFormat { DateOnly = 0, DateTime = 1, TimeOnly = 2, ISO8601 = 3 }
}
