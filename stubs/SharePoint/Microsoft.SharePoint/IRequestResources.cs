// Stand-in for SharePoint's Microsoft.SharePoint.IRequestResources: what an HTTP handler asks the page framework to
// load with it (part 009's AjaxHandler). A hint to the page framework only.
using System;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum RequestResources
    {
        None = 0,
        ScriptManager = 1
    }

    public interface IRequestResources
    {
        RequestResources RequestResources { get; }
        Guid RequestViewGuid { get; }
    }
}
