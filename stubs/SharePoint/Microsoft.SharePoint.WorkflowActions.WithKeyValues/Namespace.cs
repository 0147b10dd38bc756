// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions.WithKeyValues): the product imports this namespace but uses none of its
// types; this internal type only makes the namespace exist.
namespace Microsoft.SharePoint.WorkflowActions.WithKeyValues
{
    internal static class NamespaceMarker
    {
    }
}
