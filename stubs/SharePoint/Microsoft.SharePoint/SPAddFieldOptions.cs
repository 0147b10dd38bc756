// Stand-in for Microsoft.SharePoint.SPAddFieldOptions, which no registry serves.
using System;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPAddFieldOptions { Default = 0, AddToDefaultContentType = 1, AddToNoContentType = 2, AddToAllContentTypes = 4, AddFieldInternalNameHint = 8 }
}
