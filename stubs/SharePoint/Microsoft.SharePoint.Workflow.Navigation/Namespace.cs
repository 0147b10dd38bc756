// Stand-in for SharePoint (Microsoft.SharePoint.Workflow.Navigation): the product imports this namespace but uses none of its
// types; this internal type only makes the namespace exist.
namespace Microsoft.SharePoint.Workflow.Navigation
{
    internal static class NamespaceMarker
    {
    }
}
